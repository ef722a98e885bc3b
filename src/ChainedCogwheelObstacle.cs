/*
 * Draws an extra platform in the middle of the gap between the two platforms, at a fixed height,
 * and places a cogwheel just above it. Update spins the cogwheel.
 */
using UnityEngine;
using UnityEngine.Tilemaps;
using static PlatformManager;
using DG.Tweening;

public class ChainedCogwheelObstacle : Obstacle
{
    public float platformLength, platrofmHeight;
    public Transform rotatingPart;
    public float rotationSpeed;

    void Update()
    {
        // The null check lets prefabs without a rotating part use this class.
        if (rotatingPart != null)
        {
            rotatingPart.Rotate(Vector3.forward, Time.deltaTime * rotationSpeed);
        }
    }

    protected override void Spawn(Transform parent, PlatformOperator platformOperator,
        (BoundsInt, BoundsInt) platforms)
    {
        // Only x is used: the right edge of the left platform and the left edge of the right
        // platform.
        Vector3
            leftEdgeCoords = platformOperator.CellToWorld(new Vector3Int(platforms.Item1.max.x, 0, 0)),
            rightEdgeCoords = platformOperator.CellToWorld(new Vector3Int(platforms.Item2.min.x, 0, 0));
        float xMidCoord = Mathf.Lerp(leftEdgeCoords.x, rightEdgeCoords.x, 0.5F);
        // The platform spans platformLength world units centred on the gap midpoint. Its ends are
        // converted back to cells for drawing.
        platformOperator.DrawPlatformAtCells(platformOperator.WorldToCell(new Vector3(xMidCoord - platformLength / 2, platrofmHeight)),
            platformOperator.WorldToCell(new Vector3(xMidCoord + platformLength / 2, platrofmHeight)));
        transform.SetParent(parent);
        // The cogwheel sits 0.5 units above the drawn platform's height.
        transform.position = new Vector3(xMidCoord, platrofmHeight + 0.5F);
    }
}
