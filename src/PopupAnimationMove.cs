/*
 * Slides a popup's RectTransform. On show, it snaps to the resting position plus showParams.offset
 * and tweens back to rest. On hide, it tweens to hideParams.offset.
 */
using DG.Tweening;
using System;
using UnityEngine;

public class PopupAnimationMove : UIPopupAnimation
{
    private Vector2? m_position;
    public RectTransform moveTarget;

    public Instruction showParams;
    public Instruction hideParams;

    #region Properties
    /// <summary>
    /// Cached on first read. In BeforeShow the getter runs before the assignment, so the resting
    /// position is captured before the offset is applied.
    /// </summary>
    private Vector2 OriginalPosition
    {
        get
        {
            if (m_position == null)
                m_position = moveTarget.anchoredPosition;

            return m_position.Value;
        }
    }
    #endregion

    #region Overridden Properties
    public override float ShowTime => showParams.time;
    protected override Tween ShowTween => moveTarget.DOAnchorPos(OriginalPosition, showParams.time).SetEase(showParams.ease);
    protected override TweenCallback BeforeShow => () => moveTarget.anchoredPosition = (OriginalPosition + showParams.offset);

    public override float HideTime => hideParams.time;
    /// <summary>
    /// Here hideParams.offset is the absolute anchored destination, not an amount added to the
    /// resting position.
    /// </summary>
    protected override Tween HideTween => moveTarget.DOAnchorPos(hideParams.offset, hideParams.time).SetEase(hideParams.ease);
    #endregion

    [Serializable]
    public class Instruction
    {
        public float time = 0.167f;
        public Ease ease;
        public Vector2 offset;
    }
}
