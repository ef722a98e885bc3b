/*
 * Routes the ball's 2D collisions by the other object's tag, covering game-over surfaces,
 * obstacles, obstacle triggers and coins. OnTriggerGameOver listeners get true, except false when
 * the obstacle that was hit is an IStickyObstacle. Obstacle hits are judged only while Active is
 * set, using the last jump eccentricity from BallController.Jumper. Collected coins are
 * deactivated and credited through MoneyManager.
 */
using System;
using UnityEngine;

[Serializable]
public class BallTrigger : MonoBehaviour
{
    public Action<bool> OnTriggerGameOver;

    /// <summary>
    /// The getter is private, so other code can only switch this on or off. While it is false,
    /// obstacle collisions are ignored entirely.
    /// </summary>
    public bool Active { private get; set; }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        switch (collision.gameObject.tag)
        {
            case "GameOver":
                OnTriggerGameOver?.Invoke(true);
                break;
            case "Obstacle":
                if (Active)
                {
                    // LastJumpEccentricity can be null, as the log below shows, and TestHit
                    // decides the hit from it.
                    if (collision.gameObject.GetComponentInParent<Obstacle>().TestHit(BallController.Jumper.LastJumpEccentricity))
                    {
                        // Чел залітів в перепону
                        Debug.Log("Obstacle HIT! (LJE = " + (BallController.Jumper.LastJumpEccentricity?.ToString() ?? "NULL") + ")");
                        // This looks the obstacle up again on the object or one of its ancestors.
                        bool isSticky = collision.gameObject.GetComponentInParent<Obstacle>() is IStickyObstacle;
                        OnTriggerGameOver?.Invoke(!isSticky);

                        // Impulse on collision excluding the links, we have for example on HOMYACHOK blocks 
                        if (collision.rigidbody != null)
                        {
                            Debug.Log("Rigidbody Impulse Applied");
                            // The hit body gets one unit of impulse to the right, applied at the
                            // first contact point.
                            collision.rigidbody.AddForceAtPosition(Vector2.right, collision.GetContact(0).point, ForceMode2D.Impulse);
                        }

                    }
                    else if (BallController.Jumper.LastJumpEccentricity.HasValue)
                    {
                        // Чел врятувався від перепони
                        Debug.Log("Obstacle SAVE! (LJE = " + BallController.Jumper.LastJumpEccentricity + ")");
                    }
                }
                break;
            case "ObstacleTrigger":
                // Used for triggering sticky obstacles
                var triggerableObstacle = collision.gameObject.GetComponentInParent<Obstacle>() as ITriggerableObstacle;
                // The case is skipped when there is no Obstacle above the collider, or when the
                // obstacle cannot be triggered.
                if (triggerableObstacle == null)
                {
                    break;
                }
                else
                {
                    triggerableObstacle.Trigger();
                }
                break;
            case "Coin":
                // Deactivating the coin stops later collisions from collecting it again.
                collision.gameObject.SetActive(false);
                MoneyManager.Instance.RegisterChange(
                    InAppController.Instance.IsPurchasedPremiumInapp ? 2 : 1);  // doubles the reward for the player with premium inapp
                break;

        }

    }

}
