/*
 * Places spikes at both ends of the first platform's top. The original sits between the two
 * leftmost cells, and a child clone sits between the two rightmost cells. TestHit spares jumps
 * near the centre.
 */
using DG.Tweening;
using UnityEngine;
using static PlatformManager;

public class StaticSpikesObstacle : Obstacle
{
    protected override void Spawn(Transform parent, PlatformOperator platformOperator, (BoundsInt, BoundsInt) platforms)
    {
        BoundsInt platform = platforms.Item1;
        Vector3
            leftFirstCell = platformOperator.CellToWorld(new Vector3Int(platform.min.x, platform.max.y, 0)),
            leftSecondCell = platformOperator.CellToWorld(new Vector3Int(platform.min.x + 1, platform.max.y, 0)),
            rightFirstCell = platformOperator.CellToWorld(new Vector3Int(platform.max.x, platform.max.y, 0)),
            rightSecondCell = platformOperator.CellToWorld(new Vector3Int(platform.max.x - 1, platform.max.y, 0)),
            xLeftMid = Vector3.Lerp(leftFirstCell, leftSecondCell, 0.5F),
            xRightMid = Vector3.Lerp(rightFirstCell, rightSecondCell, 0.5F);
        transform.SetParent(parent);
        transform.position = xLeftMid;
        SpawnMoreAt(xRightMid);
    }

    private void SpawnMoreAt(Vector3 position)
    {
        // The clone is a child of the original. Spawn is called only on the original, so the clone
        // makes no further copies.
        GameObject clone = Instantiate(gameObject, transform);
        clone.transform.position = position;
    }

    /// <summary>
    /// A non-null eccentricity within InBetween(-0.3, 0.3) counts as a miss. Otherwise the base
    /// check decides.
    /// </summary>
    public override bool TestHit(float? jumpEccentricity)
        => base.TestHit(jumpEccentricity)
        && !(jumpEccentricity?.InBetween(-0.3F, 0.3F) ?? false);
}
