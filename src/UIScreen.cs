/// <summary>
/// A full screen that UIController shows by its type; screens without their own logic use it as is.
/// </summary>
public class UIScreen : UICanvasGroup
{
    public UIController.ScreenType type;

    protected override void CustomReactions(ShowHideEvent @event)
    {
        base.CustomReactions(@event);

        if (@event == ShowHideEvent.BeforeShow)
            FitBannerByUnits(UIController.Instance.bannerHeight);
    }

    /// <summary>
    /// Keeps the given height free for the banner ad.
    /// </summary>
    protected virtual void FitBannerByUnits(float height) { }
}
