/*
 * Centres an obstacle horizontally over the top edge of the first platform in the pair, reparents
 * it and sets its world height from the subclass's Height.
 */
using UnityEngine;

public abstract class AbovePlatformObstacle : Obstacle {
    protected abstract float Height { get; }

    protected override void Spawn(Transform parent, PlatformManager.PlatformOperator platformOperator,
                                  (BoundsInt, BoundsInt) platforms) {
        BoundsInt platform = platforms.Item1;
        Vector3 topLeft = platformOperator.CellToWorld(new Vector3Int(platform.min.x, platform.max.y, 0));
        Vector3 topRight = platformOperator.CellToWorld(new Vector3Int(platform.max.x, platform.max.y, 0));
        // A lerp at 0.5 takes the midpoint between the platform's top-left and top-right corners
        // in world space.
        float x = Mathf.Lerp(topLeft.x, topRight.x, 0.5f);
        transform.SetParent(parent);
        transform.position = new Vector3(x, Height);
    }
}
