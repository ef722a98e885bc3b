/*
 * Keeps the coin count only in PlayerPrefs under "Currency", so every read goes to PlayerPrefs and
 * the count outlasts a restart. RegisterChange adds a signed delta; OfferNotEnoughCoinsAds shows a
 * dialog whose Yes pays adsReward after a rewarded ad.
 */
using DTools;
using UnityEngine;

/// <summary>
/// The player's coins, kept in PlayerPrefs.
/// </summary>
public class MoneyManager : MonoBehaviour
{
    public static MoneyManager Instance { get; private set; }

    public AudioComponent coinSound;
    public UIDialog dialog;
    public int adsReward = 10;

    public int Currency
    {
        get => PlayerPrefs.GetInt("Currency", 0);
        private set => PlayerPrefs.SetInt("Currency", value);
    }

    private void Awake() => Instance = this;

    public void RegisterChange(int delta, bool playSound = true)
    {
        // Nothing bounds the sum here: 10 coins with a delta of -15 stores -5.
        Currency += delta;

        if (playSound)
            coinSound?.Execute();
    }

    /// <summary>
    /// Yes watches a rewarded ad for coins; No just closes the dialog.
    /// </summary>
    public void OfferNotEnoughCoinsAds()
    {
        dialog.Define(DLocalizationManager.Instance.GetLocalText("not_enough_coins"),
            new UIDialog.Option
            {
                type = UIDialog.OptionType.Yes,
                action = () =>
                {
                    dialog.HideByAnimation();
                    // The dialog closes first; coins arrive only when the ad code calls back, with
                    // the coin sound.
                    RewardedAds.Instance.DirectCall(RewardedAds.AdsCase.ShopUnlock, null, () => RegisterChange(adsReward), true);
                }
            },
            new UIDialog.Option { type = UIDialog.OptionType.No, action = dialog.HideByAnimation });

        dialog.ShowByAnimation();
    }
}
