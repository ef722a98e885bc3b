/*
 * A popup that shows a message and hides itself by animation after showTime seconds, counted on
 * unscaled time so it still runs while the game is paused.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomToast : UIPopup
{
    public const float SHORT_TIME = 0.8f;

    [Header("Toast Text")]
    public Text text;

    private float showTime;
    private float timer;

    private void Start() => Hide(0);

    private void Update()
    {
        if (timer > 0)
        {
            timer -= Time.unscaledDeltaTime;

            // Timeout
            if (timer <= 0)
                HideByAnimation();
        }
    }

    public void Show(string message, float showTime)
    {
        text.text = message;
        this.showTime = showTime;
        ShowByAnimation();
    }

    protected override void CustomReactions(ShowHideEvent @event)
    {
        base.CustomReactions(@event);
        // The countdown starts only after the show animation ends; a showTime of zero or less
        // never starts it.
        if (@event == ShowHideEvent.AfterShow)
            timer = showTime;
    }
}
