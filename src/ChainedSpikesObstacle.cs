/*
 * Spike obstacle positioned by AbovePlatformObstacle at CEILING_LEVEL, which is 10.
 */
using UnityEngine;
using static PlatformManager;

public class ChainedSpikesObstacle : AbovePlatformObstacle
{
    protected override float Height => CEILING_LEVEL;
}
