/*
 * Fills the gap between two platforms with a row of copies at slightly randomized low flying
 * heights. Spawn measures the gap and limits it to the last three beats before the next platform.
 * It places itself at the middle of that span, then clones a template of itself outward in both
 * directions at one random interval.
 */
using UnityEngine;
using UnityEngine.Tilemaps;
using System;
using static PlatformManager;

public abstract class FillerObstacle : Obstacle
{
    public float minInterval, maxInterval;

    protected override void Spawn(Transform parent, PlatformOperator platformOperator,
        (BoundsInt, BoundsInt) platforms)
    {
        Vector3
            leftEdgeCoords = platformOperator.CellToWorld(new Vector3Int(platforms.Item1.max.x, 0, 0)),
            rightEdgeCoords = platformOperator.CellToWorld(new Vector3Int(platforms.Item2.min.x, 0, 0));
        // The gap counts as small when it is at most three OneBeatDistance wide. Otherwise only
        // its last three beats are filled.
        bool isSmall = rightEdgeCoords.x - leftEdgeCoords.x <= 3 * platformOperator.OneBeatDistance();
        if (!isSmall)
        {
            // Moves the left bound so that the filled span ends at the right edge and is three
            // beats wide.
            leftEdgeCoords = leftEdgeCoords.YZ(rightEdgeCoords.x - 3 * platformOperator.OneBeatDistance());
        }
        float xMidCoord = Mathf.Lerp(leftEdgeCoords.x, rightEdgeCoords.x, 0.5F);
        // A fraction from 0 to 0.075 between 5 and 8.5 gives heights from 5 to about 5.26.
        Func<float> getHeight = () => Mathf.Lerp(LOWEST_FLY_LEVEL, HIGHEST_FLY_LEVEL,
            UnityEngine.Random.Range(0, 0.075F));
        transform.SetParent(parent);
        transform.position = new Vector3(xMidCoord, getHeight());
        float interval = UnityEngine.Random.Range(minInterval, maxInterval);
        // The template is copied before any clones exist, so later copies do not duplicate clones
        // already parented under this object. It is destroyed once the loops finish.
        GameObject cloneZero = Instantiate(gameObject, transform);
        // Each loop stops maxInterval short of an edge. For example, with a midpoint of 10, an
        // interval of 2, a left edge of 4 and maxInterval 3, a copy is placed at 8, and 6 is
        // skipped because 6 is not greater than 7.
        for (float x = xMidCoord - interval; x > leftEdgeCoords.x + maxInterval; x -= interval)
        {
            SpawnMoreAt(cloneZero, new Vector3(x, getHeight()));
        }
        for (float x = xMidCoord + interval; x < rightEdgeCoords.x - maxInterval; x += interval)
        {
            SpawnMoreAt(cloneZero, new Vector3(x, getHeight()));
        }
        Destroy(cloneZero);
    }

    private void SpawnMoreAt(GameObject cloneZero, Vector3 position)
    {
        GameObject clone = Instantiate(cloneZero, transform);
        clone.transform.position = position;
        // Resets local scale so each clone under this parent has unit scale.
        clone.transform.localScale = Vector3.one;
    }
}
