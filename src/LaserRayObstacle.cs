/*
 * Places a laser beam near the end of the first platform, with its trigger point on that platform.
 * Trigger switches the beam off by fading the sprite, disabling the collider and swapping the on
 * and off state objects.
 */
using DG.Tweening;
using UnityEngine;
using static PlatformManager;
using static UnityEngine.Mathf;

public class LaserRayObstacle : Obstacle, ITriggerableObstacle
{
    public SpriteRenderer laserSprite;
    public Collider2D laserCollider;
    public Transform triggerTr;
    public GameObject stateOn, stateOff;
    public float fadeTime;

    protected override void Spawn(Transform parent, PlatformOperator platformOperator,
        (BoundsInt, BoundsInt) platforms)
    {
        Vector3
            first = platformOperator.CellToWorld(new Vector3Int(platforms.Item1.min.x, platforms.Item1.max.y)),
            second = platformOperator.CellToWorld(new Vector3Int(platforms.Item1.max.x, platforms.Item1.max.y)),
            third = platformOperator.CellToWorld(new Vector3Int(platforms.Item1.max.x, 0)),
            fourth = platformOperator.CellToWorld(new Vector3Int(platforms.Item2.min.x, 0));
        // The trigger sits 55% of the way across the first platform's top. xGapMiddle is the
        // midpoint of the gap to the next platform.
        float xTrigger = Lerp(first.x, second.x, 0.55F), xGapMiddle = Lerp(third.x, fourth.x, 0.5F);
        // This cap is one cell past the platform's max x.
        float xCap = platformOperator.CellToWorld(new Vector3Int(platforms.Item1.max.x + 1, 0)).x;
        float y = first.y;
        transform.SetParent(parent);
        // Min keeps the beam no further right than the cap. For example, a gap middle of 12 and a
        // cap of 11 place the beam at 11.
        transform.position = new Vector3(Min(xGapMiddle, xCap), y, 0);
        triggerTr.position = new Vector3(xTrigger, y, 0);
    }

    public void Trigger()
    {
        laserSprite.DOFade(0f, fadeTime);
        // Disabling the collider at once makes the beam harmless while the fade is still running.
        laserCollider.enabled = false;

        stateOn.SetActive(false);
        stateOff.SetActive(true);
    }
}
