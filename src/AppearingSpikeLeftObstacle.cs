/*
 * Places a spike at the top of the first platform of the pair, centred between its two leftmost
 * cells. Once triggered, it rises and sinks on a fixed period. Spawn positions the spike, hides it
 * and disables the component so that Update does not run. Trigger enables the component, and
 * Update then counts time and calls Appear whenever the half-cycle flips.
 */
using DG.Tweening;
using UnityEngine;
using static PlatformManager;

public class AppearingSpikeLeftObstacle : Obstacle, ITriggerableObstacle
{
    public Transform movingPart;
    public Collider2D collider;
    public float yHidden, yOut;
    public float period;
    public float switchTime;

    bool isTriggered;

    /// <summary>
    /// Stays null until the first Update, so that first comparison always differs and Appear runs
    /// at once.
    /// </summary>
    bool? switchFlag;
    float timer;

    protected override void Spawn(Transform parent, PlatformOperator platformOperator, (BoundsInt, BoundsInt) platforms)
    {
        BoundsInt platform = platforms.Item1;
        Vector3
            leftFirstCell = platformOperator.CellToWorld(new Vector3Int(platform.min.x, platform.max.y, 0)),
            leftSecondCell = platformOperator.CellToWorld(new Vector3Int(platform.min.x + 1, platform.max.y, 0)),
            xMid = Vector3.Lerp(leftFirstCell, leftSecondCell, 0.5F);
        transform.SetParent(parent);
        transform.position = xMid;
        // With the component disabled, Update does not run and the timer stays at zero until
        // Trigger.
        enabled = false;
        Appear(false);
    }

    public void Trigger()
    {
        enabled = true;
    }

    void Appear(bool flag)
    {
        movingPart.DOLocalMoveY(flag ? yOut : yHidden, switchTime);
        collider.enabled = flag;
    }

    void Update()
    {
        timer += Time.deltaTime;
        // With period 2, a timer from 0 to 2 gives 0 to 1 (spike out) and a timer from 2 to 4
        // gives 1 to 2 (hidden). The spike therefore alternates every period seconds, starting
        // out.
        bool flag = timer / period % 2 < 1;
        if (switchFlag != flag)
        {
            Appear(flag);
            switchFlag = flag;
        }
    }
}
