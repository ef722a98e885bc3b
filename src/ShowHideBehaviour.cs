/*
 * Base for components that show or hide their object, either instantly or through a tween that the
 * subclass supplies. Show and Hide raise Before and After events around the change. Each event
 * runs its subscribed callbacks first and then CustomReactions. Tweens are given this component as
 * their id, so a new Show or Hide kills any one still running.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// Backing for any mode of representing GameObject on the screen: showing, hiding, cutting, and so on
/// Some specialized behaviours can inherit from this class to implement its own actions
/// </summary>
public abstract class ShowHideBehaviour : MonoBehaviour
{
    private Dictionary<ShowHideEvent, ShowHideAction> m_map;

    protected abstract void ShowFast();
    protected abstract Tween ShowTween(float time);

    protected abstract void HideFast();
    protected abstract Tween HideTween(float time);

    private ShowHideAction EventToAction(ShowHideEvent @event)
    {
        // The map is built on first access, and again after UnsubscribeAll() nulls it. Because of
        // that, the lookup below always finds the event.
        if (m_map == null)
        {
            m_map = new Dictionary<ShowHideEvent, ShowHideAction>
            {
                { ShowHideEvent.BeforeShow, new ShowHideAction() },
                { ShowHideEvent.AfterShow, new ShowHideAction() },
                { ShowHideEvent.BeforeHide, new ShowHideAction() },
                { ShowHideEvent.AfterHide, new ShowHideAction() }
            };
        }
        return m_map[@event];
    }

    private void InvokeActions(ShowHideEvent @event)
    {
        EventToAction(@event).Invoke();
        CustomReactions(@event);
    }

    /// <summary>
    /// You can define some other actions to react to actions defined as above
    /// It will be invoked after the registered actions
    /// </summary>
    protected virtual void CustomReactions(ShowHideEvent @event) { }

    public virtual void Show(float time = 0)
    {
        InvokeActions(ShowHideEvent.BeforeShow);

        // Killing by id without completing skips the interrupted tween's OnComplete, so its After
        // event never fires.
        DOTween.Kill(this);

        // A zero or negative time means the change happens instantly.
        if (time <= 0)
        {
            ShowFast();
            InvokeActions(ShowHideEvent.AfterShow);
            return;
        }

        Tween tween = ShowTween(time);
        // OnComplete replaces the existing callback, so the subclass's callback is saved here and
        // run before AfterShow.
        TweenCallback previouslySetCallback = tween.onComplete;
        tween
            .OnComplete(delegate () { previouslySetCallback?.Invoke(); InvokeActions(ShowHideEvent.AfterShow); })
            .SetId(this);
    }

    public virtual void Hide(float time = 0)
    {
        InvokeActions(ShowHideEvent.BeforeHide);

        DOTween.Kill(this);

        if (time <= 0)
        {
            HideFast();
            InvokeActions(ShowHideEvent.AfterHide);
            return;
        }

        Tween tween = HideTween(time);
        TweenCallback previouslySetCallback = tween.onComplete;
        tween
            .OnComplete(delegate () { previouslySetCallback?.Invoke(); InvokeActions(ShowHideEvent.AfterHide); })
            .SetId(this);
    }

    public void Subscribe(ShowHideEvent @event, Action callback)
    {
        EventToAction(@event).Subscribe(callback);
    }

    public void UnsubscribeAll(ShowHideEvent @event)
    {
        EventToAction(@event).Clear();
    }

    /// <summary>
    /// This clears all four events at once; they are recreated empty on next use.
    /// </summary>
    public void UnsubscribeAll()
    {
        m_map = null;
    }

    private class ShowHideAction
    {
        private Action m_Action;

        public void Clear()
        {
            m_Action = null;
        }

        public void Subscribe(Action Action)
        {
            // Adding the same callback twice makes it run twice.
            m_Action += Action;
        }

        public void Invoke()
        {
            m_Action?.Invoke();
        }
    }
}
