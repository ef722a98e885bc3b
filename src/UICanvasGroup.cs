/*
 * Shows and hides a UI element through its CanvasGroup, either instantly or by a linear fade on
 * unscaled time. Raycast blocking and interactivity are switched together with visibility.
 */
using DG.Tweening;
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class UICanvasGroup : ShowHideBehaviour
{
    private CanvasGroup m_canvasGroup;
    /// <summary>
    /// Adds a CanvasGroup when none is found and keeps the result for later calls.
    /// </summary>
    private CanvasGroup CanvasGroup
    {
        get
        {
            if (m_canvasGroup == null)
            {
                m_canvasGroup = GetComponent<CanvasGroup>();

                if (m_canvasGroup == null)
                    m_canvasGroup = gameObject.AddComponent<CanvasGroup>();
            }

            return m_canvasGroup;
        }
    }

    #region ShowHideBehaviour
    protected override void ShowFast()
    {
        CanvasGroup.alpha = 1f;
        CanvasGroup.blocksRaycasts = true;
        CanvasGroup.interactable = true;
    }

    protected override Tween ShowTween(float time)
    {
        var result =
            CanvasGroup.DOFade(1f, time)
            .SetEase(Ease.Linear)
            .SetUpdate(true)
            .OnComplete(() => CanvasGroup.interactable = true);

        // Raycasts are blocked from the start of the fade so clicks don't reach what lies behind,
        // while interactable waits for OnComplete so the controls can't be used mid-fade.
        CanvasGroup.blocksRaycasts = true;

        return result;
    }

    protected override void HideFast()
    {
        CanvasGroup.alpha = 0f;
        CanvasGroup.blocksRaycasts = false;
        CanvasGroup.interactable = false;
    }

    protected override Tween HideTween(float time)
    {
        var result =
            CanvasGroup.DOFade(0f, time)
            .SetEase(Ease.Linear)
            .SetUpdate(true);

        // Input is cut as the fade-out starts, so a fading element no longer takes clicks.
        CanvasGroup.blocksRaycasts = false;
        CanvasGroup.interactable = false;

        return result;
    }
    #endregion
}
