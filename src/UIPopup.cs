/*
 * A popup built on the canvas-group fade. When an animation component is present, its tween runs
 * alongside the fade. Show and hide events connect the escape handler, play optional sounds and
 * track IsActive. Show and Hide given a non-zero time switch to the animation's own duration when
 * there is one. ShowByAnimation and HideByAnimation use that duration, or 0.167 seconds without an
 * animation.
 */
using DG.Tweening;
using System;
using UnityEngine;

[RequireComponent(typeof(EscapeHandler))]
public class UIPopup : UICanvasGroup, IEscapeable
{
    private bool lookedUpForAnimation = false;
    private UIPopupAnimation m_animation;
    private EscapeHandler m_escape;

    [Header("Show/Hide Sounds")]
    public AudioComponent soundShow;
    public AudioComponent soundHide;

    #region Properties
    /// <summary>
    /// The flag limits the lookup to one call, so a popup with no animation doesn't call
    /// GetComponent on every access.
    /// </summary>
    private UIPopupAnimation Animation
    {
        get
        {
            if (m_animation == null && !lookedUpForAnimation)
            {
                m_animation = GetComponent<UIPopupAnimation>();
                lookedUpForAnimation = true;
            }

            return m_animation;
        }
    }

    public bool IsActive { get; private set; }

    public Action OnEscape { get; set; }

    private EscapeHandler Escape
    {
        get
        {
            if (m_escape == null)
            {
                m_escape = GetComponent<EscapeHandler>();

                if (m_escape == null)
                    m_escape = gameObject.AddComponent<EscapeHandler>();
            }

            return m_escape;
        }
    }

    protected float AnimationShowTime => Animation ? Animation.ShowTime : 0.167f;

    protected float AnimationHideTime => Animation ? Animation.HideTime : 0.167f;
    #endregion

    #region ShowHideBehaviour
    protected override void CustomReactions(ShowHideEvent @event)
    {
        base.CustomReactions(@event);

        switch (@event)
        {
            case ShowHideEvent.BeforeShow:
                Escape.Connect();
                // Copies the current OnEscape delegate, so later changes reach the handler only at
                // the next show.
                Escape.OnEscape = OnEscape;
                soundShow?.Execute();
                break;
            // IsActive is true only from the end of a show until a hide begins.
            case ShowHideEvent.AfterShow: IsActive = true; break;

            case ShowHideEvent.BeforeHide:
                Escape.Disconnect();
                soundHide?.Execute();
                IsActive = false;
                break;
        }
    }

    protected override Tween ShowTween(float time)
    {
        if (Animation == null)
            return base.ShowTween(time);

        // Both tweens are inserted at time 0 so they play together. The sequence lasts as long as
        // the longer one and runs on unscaled time.
        var sequence = DOTween.Sequence().SetUpdate(true);
        sequence.Insert(0, base.ShowTween(time));
        sequence.Insert(0, Animation.Show);
        return sequence;
    }

    protected override Tween HideTween(float time)
    {
        if (Animation == null)
            return base.HideTween(time);

        var sequence = DOTween.Sequence().SetUpdate(true);
        sequence.Insert(0, base.HideTween(time));
        sequence.Insert(0, Animation.Hide);
        return sequence;
    }
    #endregion

    #region Public Methods
    public override void Show(float time = 0)
    {
        // A time of 0 goes to the base Show as 0 even when an animation exists, instead of using
        // the animation duration.
        if (time != 0 && Animation)
        {
            Debug.LogWarning("UIPopup Show() ignored \"time\" parameter, as it has the animation time.");
            base.Show(AnimationShowTime);
        }
        else
            base.Show(time);
    }

    public override void Hide(float time = 0)
    {
        if (time != 0 && Animation)
        {
            Debug.LogWarning("UIPopup Hide() ignored \"time\" parameter, as it has the animation time.");
            base.Hide(AnimationHideTime);
        }
        else
            base.Hide(time);
    }

    public void ShowByAnimation() => base.Show(AnimationShowTime);
    public void HideByAnimation() => base.Hide(AnimationHideTime);
    #endregion
}
