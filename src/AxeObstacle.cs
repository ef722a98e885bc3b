/*
 * Hangs a swinging axe over the first platform. The pivot sits at the midpoint of the platform's
 * top edge, and the blade hangs below it. Spawn first tweens the pivot to one extreme, then starts
 * an endless sequence that swings between the two extremes.
 */
using DG.Tweening;
using UnityEngine;
using static PlatformManager;

public class AxeObstacle : Obstacle
{
    public Transform axeTr;
    public float swingAngle, swingTime;

    protected override void Spawn(Transform parent, PlatformOperator platformOperator, (BoundsInt, BoundsInt) platforms)
    {
        BoundsInt left = platforms.Item1;
        Vector3
            lFirstCell = platformOperator.CellToWorld(new Vector3Int(left.min.x, left.max.y, 0)),
            lSecondCell = platformOperator.CellToWorld(new Vector3Int(left.max.x, left.max.y, 0));
        float xMid = Mathf.Lerp(lFirstCell.x, lSecondCell.x, 0.5F);
        transform.SetParent(parent);
        transform.position = new Vector3(xMid, lFirstCell.y);
        // The blade hangs half the platform's world width below the pivot.
        axeTr.localPosition = Vector2.down * (lSecondCell.x - lFirstCell.x) / 2;
        // Vector3.back is -z, so this first rotation goes swingAngle clockwise. For example, with
        // swingAngle 30 the axe goes to -30, then +60 to +30, then -60 back to -30. Each loop nets
        // zero rotation, so the incremental loops do not drift.
        transform.DORotate(Vector3.back * swingAngle, swingTime, RotateMode.LocalAxisAdd).OnComplete(() =>
        {
            Sequence swingNoEnd = DOTween.Sequence().SetLoops(-1, LoopType.Incremental);
            swingNoEnd.Append(transform.DORotate(Vector3.forward * 2 * swingAngle, swingTime, RotateMode.LocalAxisAdd).SetEase(Ease.InOutCirc));
            swingNoEnd.Append(transform.DORotate(Vector3.back * 2 * swingAngle, swingTime, RotateMode.LocalAxisAdd).SetEase(Ease.InOutCirc));
        });
    }

    /// <summary>
    /// A non-null eccentricity within InBetween(-0.3, 0.3) counts as a miss.
    /// </summary>
    public override bool TestHit(float? jumpEccentricity)
        => base.TestHit(jumpEccentricity)
        && !(jumpEccentricity?.InBetween(-0.3F, 0.3F) ?? false);
}
