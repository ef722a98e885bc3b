/*
 * Displays the level that LevelsData currently points at and lets the player step between levels
 * and unlock them with coins, a rewarded ad or the VIP subscription. ShowCurrentLevel redraws the
 * name, the difficulty slide and the objects tied to the level's status. Each button that changes
 * the index or the status calls it again, so the screen stays in step with LevelsData.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DTools;

public class LevelSelectUI : UIScreen
{
    [Serializable]
    public class DifficultySlide
    {
        public LevelsData.Difficulty difficulty;
        public GameObject slide;
    }

    [Serializable]
    public class StatusElements
    {
        /// <summary>
        /// Either object may be left unassigned; ShowCurrentLevel checks both before using them.
        /// </summary>
        public LevelsData.Status status;
        public GameObject statusText;
        public GameObject mainButton;
    }

    public LayoutElement bannerZone;
    public Text levelNameText;
    public DifficultySlide[] difficultySlides;
    public StatusElements[] statuses;
    public Text unlockText;
    public AudioComponent enoughCoinsSound;

    protected override void CustomReactions(ShowHideEvent @event)
    {
        base.CustomReactions(@event);

        switch (@event)
        {
            case ShowHideEvent.BeforeShow:
                ShowCurrentLevel();
                break;
        }
    }

    protected override void FitBannerByUnits(float height)
    {
        bannerZone.minHeight = height;
    }

    private void ShowCurrentLevel()
    {
        var level = LevelsData.Current;

        // The stored name holds a %level% placeholder that is replaced with the localized word for
        // "level".
        levelNameText.text = level.name.Replace("%level%", DLocalizationManager.Instance.GetLocalText("level"));
        foreach (var d in difficultySlides)
        {
            // Only slides whose difficulty matches the level stay active; all others are hidden.
            d.slide.SetActive(d.difficulty == level.difficulty);
        }

        foreach (var s in statuses)
        {
            // Every entry whose status equals the level's ActualStatus is shown and every other
            // entry is hidden, which swaps the main button per status.
            var state = s.status == level.ActualStatus;
            if (s.statusText)
                s.statusText.SetActive(state);

            if (s.mainButton)
                s.mainButton.SetActive(state);
        }

        unlockText.text = level.unlockPrice.ToString();
    }

    #region Button Logic

    public void ButtonClose()
    {
        UIController.Instance.ShowPrevious();
    }

    public void ButtonLevelPrev()
    {
        // The index is changed through LevelsData, then the screen is redrawn for the new current
        // level.
        LevelsData.CurrentIndex--;
        ShowCurrentLevel();
    }

    public void ButtonLevelNext()
    {
        LevelsData.CurrentIndex++;
        ShowCurrentLevel();
    }

    public void ButtonStart()
    {
        UIController.Instance.Show(UIController.ScreenType.LevelLoading);
    }

    public void ButtonUnlock()
    {
        // The check is strict, so a price equal to the balance still unlocks; otherwise an ad
        // offer replaces the purchase.
        if (LevelsData.Current.unlockPrice > MoneyManager.Instance.Currency)
        {
            MoneyManager.Instance.OfferNotEnoughCoinsAds();
            return;
        }

        enoughCoinsSound?.Execute();
        
        // Coins are deducted as a negative change before the status flips to Unlocked.
        MoneyManager.Instance.RegisterChange(-LevelsData.Current.unlockPrice, false);
        LevelsData.Current.ActualStatus = LevelsData.Status.Unlocked;
        
        ShowCurrentLevel();
    }

    public void ButtonAds()
    {
        // Captured before the ad, so the callback unlocks the level shown at the moment of the
        // press.
        var level = LevelsData.Current;

        RewardedAds.Instance.DirectCall(RewardedAds.AdsCase.ShopUnlock, null, () =>
        {
            level.ActualStatus = LevelsData.Status.Unlocked;
            ShowCurrentLevel();
        }, true);
    }

    public void ButtonSubscribe()
    {
        // A subscriber only needs a redraw; anyone else is sent to the subscription screen.
        if (InAppController.Instance.IsPurchasedVipSub)
        {
            ShowCurrentLevel();
            return;
        }

        UIController.Instance.Show(UIController.ScreenType.Subscription);
    }
    #endregion
}
