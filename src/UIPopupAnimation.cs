using DG.Tweening;
using UnityEngine;

public abstract class UIPopupAnimation : MonoBehaviour
{
    public abstract float ShowTime { get; }
    public abstract float HideTime { get; }

    protected abstract Tween ShowTween { get; }
    protected abstract Tween HideTween { get; }
    protected abstract TweenCallback BeforeShow { get; }

    /// <summary>
    /// The tween is built before BeforeShow snaps the target, so the original scale or position is
    /// cached first.
    /// </summary>
    public Tween Show
    {
        get
        {
            var tween = ShowTween;
            BeforeShow();
            return tween;
        }
    }

    public Tween Hide => HideTween;
}
