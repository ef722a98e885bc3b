/*
 * Drives the main menu. The audio visualizer is stopped before the screen shows, started once it
 * is fully shown and stopped again after it hides. The VIP button is hidden from subscribers. The
 * remaining buttons open other screens or an external link.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DTools;

public class MainMenuUI : UIScreen
{
    public LayoutElement bannerZone;
    public AudioVisualizer audioVisualizer;
    public GameObject buttonVip;

    protected override void CustomReactions(ShowHideEvent @event)
    {
        base.CustomReactions(@event);

        switch (@event)
        {
            case ShowHideEvent.BeforeShow:
                audioVisualizer.Stop();
                // Re-evaluated on every show, so the button disappears once a purchase is
                // registered.
                buttonVip.SetActive(!InAppController.Instance.IsPurchasedVipSub);

                break;
            case ShowHideEvent.AfterShow:
                audioVisualizer.Play();
                break;
            case ShowHideEvent.AfterHide:
                audioVisualizer.Stop();
                break;
        }
    }

    protected override void FitBannerByUnits(float height)
    {
        bannerZone.minHeight = height;
    }

    #region Actions

    public void ButtonPlay()
    {
        UIController.Instance.Show(UIController.ScreenType.LevelSelect);
    }

    public void ButtonBalls()
    {
        UIController.Instance.Show(UIController.ScreenType.BallSelect);
    }

    public void ButtonVIP()
    {
        // Guards against opening the subscription screen for someone who already subscribes.
        if (InAppController.Instance.IsPurchasedVipSub)
            return;

        UIController.Instance.Show(UIController.ScreenType.Subscription);
    }

    public void ButtonSettings()
    {
        UIController.Instance.Show(UIController.ScreenType.Settings);
    }

    public void ButtonInstagram()
    {
        ExternalLinksManager.Instance.ToInstagram();
    }
    #endregion
}
