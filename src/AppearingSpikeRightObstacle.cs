/*
 * Mirrors the left spike at the right end of the first platform, centred between its two rightmost
 * cells. Spawn positions the spike, hides it and disables the component. Trigger enables it so
 * that Update alternates the spike up and down each period. TestHit also spares jumps near the
 * centre.
 */
using DG.Tweening;
using UnityEngine;
using static IComparableExtensions;
using static PlatformManager;

public class AppearingSpikeRightObstacle : Obstacle, ITriggerableObstacle
{
    public Transform movingPart;
    public Collider2D collider;
    public float yHidden, yOut;
    public float period;
    public float switchTime;

    bool isTriggered;

    bool? switchFlag;
    float timer;

    protected override void Spawn(Transform parent, PlatformOperator platformOperator, (BoundsInt, BoundsInt) platforms)
    {
        BoundsInt platform = platforms.Item1;
        Vector3
            rightFirstCell = platformOperator.CellToWorld(new Vector3Int(platform.max.x, platform.max.y, 0)),
            rightSecondCell = platformOperator.CellToWorld(new Vector3Int(platform.max.x - 1, platform.max.y, 0)),
            xMid = Vector3.Lerp(rightFirstCell, rightSecondCell, 0.5F);
        transform.SetParent(parent);
        transform.position = xMid;
        enabled = false;
        Appear(false);
    }

    public void Trigger()
    {
        enabled = true;
    }

    void Appear(bool flag)
    {
        movingPart.DOLocalMoveY(flag ? yOut : yHidden, switchTime);
        collider.enabled = flag;
    }

    void Update()
    {
        timer += Time.deltaTime;
        // The first period after Trigger gives true, and null != true, so the spike rises at once.
        // It then toggles every period seconds.
        bool flag = timer / period % 2 < 1;
        if (switchFlag != flag)
        {
            Appear(flag);
            switchFlag = flag;
        }
    }

    /// <summary>
    /// A hit needs the base check to pass and the eccentricity to fall outside InBetween(-0.3,
    /// 0.3). A null eccentricity makes the ?? yield false, so only the base check decides.
    /// </summary>
    public override bool TestHit(float? jumpEccentricity)
        => base.TestHit(jumpEccentricity)
        && !(jumpEccentricity?.InBetween(-0.3F, 0.3F) ?? false);
}
