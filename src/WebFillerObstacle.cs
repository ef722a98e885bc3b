/*
 * Web row filling platform gaps through FillerObstacle, marked with IStickyObstacle. It adds no
 * members of its own.
 */
using static PlatformManager;
using UnityEngine;

public class WebFillerObstacle : FillerObstacle, IStickyObstacle
{
}
