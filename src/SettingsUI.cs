/*
 * Settings screen whose buttons go back, rate the app, open the subscription flow or external
 * pages, and size the banner area.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SettingsUI : UIScreen
{
    #region Inspector

    public LayoutElement bannerZone;

    #endregion

    #region Common

    protected override void FitBannerByUnits(float height)
    {
        bannerZone.minHeight = height;
    }

    #endregion

    #region Actions

    public void ButtonClose()
    {
        UIController.Instance.ShowPrevious();
    }

    public void ButtonRateUs()
    {
        RateApp.Instance.RateStars(5);
    }

    public void ButtonSubscription()
    {
        // Non-subscribers see the subscription screen; existing subscribers get the cancel flow
        // instead.
        if (!InAppController.Instance.IsPurchasedVipSub)
        {
            UIController.Instance.Show(UIController.ScreenType.Subscription);
            return;
        }

        InAppSceneAgent.Instance.CancelVipSub();
    }

    public void ButtonPolicy()
    {
        ExternalLinksManager.Instance.ToPrivacyPolicy();
    }

    public void ButtonMoreGames()
    {
        ExternalLinksManager.Instance.ToMoreGames();
    }


    #endregion
}
