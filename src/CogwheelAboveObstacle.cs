/*
 * AbovePlatformObstacle at HIGHEST_FLY_LEVEL whose rotatingPart spins about z at rotationSpeed
 * degrees per second.
 */
using UnityEngine;

public class CogwheelAboveObstacle : AbovePlatformObstacle
{
    public Transform rotatingPart;
    public float rotationSpeed;

    protected override float Height => HIGHEST_FLY_LEVEL;

    void Update()
    {
        rotatingPart.Rotate(Vector3.forward, Time.deltaTime * rotationSpeed);
    }
}
