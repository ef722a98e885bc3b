/*
 * Web obstacle marked IStickyObstacle, placed by AbovePlatformObstacle at HIGHEST_FLY_LEVEL.
 */
using UnityEngine;

public class WebAboveObstacle : AbovePlatformObstacle, IStickyObstacle
{
    protected override float Height => HIGHEST_FLY_LEVEL;
}
