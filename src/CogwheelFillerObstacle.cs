/*
 * Filler row whose rotatingPart spins about z every frame at rotationSpeed degrees per second.
 * Placement comes from FillerObstacle.
 */
using UnityEngine;
using static PlatformManager;

public class CogwheelFillerObstacle : FillerObstacle
{
    public Transform rotatingPart;
    public float rotationSpeed;

    void Update()
    {
        rotatingPart.Rotate(Vector3.forward, Time.deltaTime * rotationSpeed);
    }
}
