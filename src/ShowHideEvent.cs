/// <summary>
/// Names four moments around showing and hiding: before and after each.
/// </summary>
public enum ShowHideEvent
{
    BeforeShow,
    AfterShow,
    BeforeHide,
    AfterHide
}
