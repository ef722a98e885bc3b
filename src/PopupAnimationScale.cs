/*
 * Scales a popup's RectTransform. On show, it snaps to showParams.scale and tweens to the resting
 * scale; on hide, it tweens to hideParams.scale. Both scales are absolute, so a zero vector makes
 * the popup grow from, or shrink to, nothing.
 */
using DG.Tweening;
using System;
using UnityEngine;

public class PopupAnimationScale : UIPopupAnimation
{
    private Vector3? m_scale;
    public RectTransform scaleTarget;

    public Instruction showParams;
    public Instruction hideParams;

    #region Properties
    /// <summary>
    /// Cached on first read. That read must happen while the target still has its resting scale, or
    /// the snapped start scale would become the show destination.
    /// </summary>
    private Vector3 OriginalScale
    {
        get
        {
            if (m_scale == null)
                m_scale = scaleTarget.localScale;

            return m_scale.Value;
        }
    }
    #endregion

    #region Overridden Properties
    public override float ShowTime => showParams.time;
    protected override Tween ShowTween => scaleTarget.DOScale(OriginalScale, showParams.time).SetEase(showParams.ease);
    protected override TweenCallback BeforeShow => () => scaleTarget.localScale = showParams.scale;

    public override float HideTime => hideParams.time;
    protected override Tween HideTween => scaleTarget.DOScale(hideParams.scale, hideParams.time).SetEase(hideParams.ease);
    #endregion

    [Serializable]
    public class Instruction
    {
        public float time = 0.167f;
        public Ease ease;
        public Vector3 scale;
    }
}
