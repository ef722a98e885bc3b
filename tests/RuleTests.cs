/*
 * Checks the rules under the jobs: level indexes and statuses, obstacle and coin placement, the
 * platform map's TestBall readings, the ball's moves and jumps, obstacle hits, the UI history and
 * show and hide events. Each fact sets up only what its rule needs in the GameTest scene, often
 * replacing the level's config or redrawing the platform map by hand. FourPlatforms and
 * BallBeforeALowerPlatform build fixed maps whose numbers the facts read, and MoveOnABeat moves
 * the ball one beat frame by frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules that the jobs rest on, grouped by part.
/// </summary>
public class RuleTests : GameTest
{
    /// <summary>
    /// Moves LevelsData's current index to read that level, and leaves it moved.
    /// </summary>
    private static LevelsData.LevelInfo Level(int index)
    {
        LevelsData.CurrentIndex = index;
        return LevelsData.Current;
    }

    [Fact]
    public void LevelsDataWrapsTheIndexAndKeepsStatusesByName()
    {
        // Four levels: -1 wraps to the last, 3, and 4 wraps to 0.
        LevelsData.CurrentIndex = -1;
        Assert.Equal(3, LevelsData.CurrentIndex);
        LevelsData.CurrentIndex = 4;
        Assert.Equal(0, LevelsData.CurrentIndex);

        // A status set on level 1 and the current index both come back after Rebuild.
        Level(1).ActualStatus = LevelsData.Status.Complete;
        Rebuild();
        Assert.Equal(1, LevelsData.CurrentIndex);
        Assert.Equal(LevelsData.Status.Complete, LevelsData.Current.ActualStatus);
    }

    [Fact]
    public void VipAvailabilityChangesOnlyVipLevelsAndUnlockAllKeepsComplete()
    {
        // Before any change the levels are Unlocked, Locked, AdsLocked and VIP; making VIP
        // available turns only the last to Unlocked.
        LevelsData.SetVipAvailable(true);
        Assert.Equal(new[] { LevelsData.Status.Unlocked, LevelsData.Status.Locked, LevelsData.Status.AdsLocked, LevelsData.Status.Unlocked },
            Enumerable.Range(0, 4).Select(i => Level(i).ActualStatus));
        Level(3).ActualStatus = LevelsData.Status.Complete;
        // A Complete VIP level stays Complete when VIP is made available, but is set back to VIP
        // when it is taken away.
        LevelsData.SetVipAvailable(true);
        Assert.Equal(LevelsData.Status.Complete, Level(3).ActualStatus);
        LevelsData.SetVipAvailable(false);
        Assert.Equal(LevelsData.Status.VIP, Level(3).ActualStatus);

        Level(0).ActualStatus = LevelsData.Status.Complete;
        // UnlockAll raises every level to Unlocked except one already Complete.
        LevelsData.UnlockAll();
        Assert.Equal(new[] { LevelsData.Status.Complete, LevelsData.Status.Unlocked, LevelsData.Status.Unlocked, LevelsData.Status.Unlocked },
            Enumerable.Range(0, 4).Select(i => Level(i).ActualStatus));
    }

    /// <summary>
    /// Builds a config with one prefab, a constant spawn chance (a single key at time 0) and a
    /// cooldown in gaps.
    /// </summary>
    private static LevelConfig.ObstacleConfig ObstacleConfig(string prefab, float chance, int cooldown) => new LevelConfig.ObstacleConfig
    {
        prefabs = new[] { Resources.Load<GameObject>("Prefabs/Obstacles/" + prefab) },
        spawnChance = new AnimationCurve { keys = new[] { new Keyframe(0, chance) } },
        cooldown = cooldown
    };

    [Fact]
    public void SpawnAllPicksOnlyConfigsWithAChanceAndSkipsGapsOnCooldown()
    {
        LevelsData.CurrentConfig.obstacleConfigs = new List<LevelConfig.ObstacleConfig>
        {
            ObstacleConfig("StaticSpikes", 1, 1),
            ObstacleConfig("Axe", 0, 0)
        };
        scene.world.InitLevel();
        int gaps = scene.world.platformManager.GetPlatformOperator(() => 1).ActivePlatformBounds().Count() - 2;
        var spawned = scene.world.obstaclesGroup.Cast<Transform>().ToList();
        // A spawn chance of 1 and a cooldown of 1 fill every other gap from the first: with gaps
        // of 7, (7 + 1) / 2 gives 4 spikes, and the Axe with chance 0 never appears.
        Assert.Equal((gaps + 1) / 2, spawned.Count);
        Assert.All(spawned, o => Assert.NotNull(o.GetComponent<StaticSpikesObstacle>()));
    }

    [Fact]
    public void CoinsBetweenPlatformsGoToTheWidestGapsFirst()
    {
        var coins = LevelsData.CurrentConfig.coinsConfig;
        (coins.minAmount, coins.maxAmount, coins.percentOnPlatforms) = (3, 3, 0);
        // Three coins, none on platforms and no obstacles, so every coin lies in a gap between
        // platforms.
        LevelsData.CurrentConfig.obstacleConfigs.Clear();
        scene.world.InitLevel();
        var platformOperator = scene.world.platformManager.GetPlatformOperator(() => 1);
        var platforms = platformOperator.ActivePlatformBounds().Skip(1)
            .Select(b => (left: platformOperator.CellToWorld(b.min).x, right: platformOperator.CellToWorld(b.max).x)).ToList();
        // A gap's width in beats is the distance between the centres of its platforms.
        var gapsOfCoins = scene.world.coinsGroup.Cast<Transform>().Select(coin => Enumerable.Range(0, platforms.Count - 1)
            .Single(i => platforms[i].right < coin.position.x && coin.position.x < platforms[i + 1].left))
            .Select(i => Mathf.CeilToInt((platforms[i + 1].left + platforms[i + 1].right - platforms[i].left - platforms[i].right) / 2 - 0.5f));
        // Subtracting 0.5 before rounding up makes a width of 1.9 or 2.4 count as 2; the coins
        // must end in gaps of widths 2, 3 and 3, the widest ones.
        Assert.Equal(new[] { 2, 3, 3 }, gapsOfCoins.OrderBy(g => g));
    }

    /// <summary>
    /// Platforms of 0.6, one cell 0.1, at beats 0.05, 1.05 (one beat on), 3.05 and 5.05.
    /// </summary>
    private PlatformManager FourPlatforms()
    {
        var platforms = scene.world.platformManager;
        // Equal bounds fix every platform's length at 0.6.
        platforms.platformLengthMin = platforms.platformLengthMax = 0.6f;
        platforms.ResetMap();
        // Pairs of height and x; only the third platform stands higher, by 0.5.
        foreach (var (height, x) in new[] { (4.05f, 0.05f), (4.05f, 1.05f), (4.55f, 3.05f), (4.05f, 5.05f) })
            platforms.DrawNextPlatform(height, x);
        return platforms;
    }

    [Fact]
    public void TestBallFindsTheGroundAndTheCrashOfTheClosestPlatform()
    {
        var platforms = FourPlatforms();
        // Above the first platform's centre the closest surface is 4.1 at eccentricity 0, with
        // ground below and no crash while the next point stays above it.
        var test = platforms.TestBall(new Vector3(0.05f, 4.2f), new Vector3(0.05f, 4.15f), null, 1);
        Assert.Equal((4.1f, 0f), (test.closestSurfacePoint, test.contactEccentricity), new NearComparer());
        Assert.True(test.isGroundBelow);
        Assert.False(test.isCrashing);
        // A step from 4.12 down to 4.05 goes below the 4.1 surface, which counts as a crash.
        Assert.True(platforms.TestBall(new Vector3(0.1f, 4.12f), new Vector3(0.1f, 4.05f), null, 1).isCrashing);

        // The eccentricity is -1 beyond the left end and 1 past the right end, where no ground
        // lies below.
        Assert.Equal(-1, platforms.TestBall(new Vector3(-0.3f, 4.1f), Vector3.zero, null, 1).contactEccentricity, 2);
        var pastTheEnd = platforms.TestBall(new Vector3(0.55f, 4.1f), Vector3.zero, null, 1);
        Assert.Equal(1, pastTheEnd.contactEccentricity);
        Assert.False(pastTheEnd.isGroundBelow);
    }

    [Fact]
    public void TestBallAimsAtTheNextPlatformOneBeatOnElseTowardsTheFarOne()
    {
        var platforms = FourPlatforms();
        // From the first platform the next one is a single beat on, so a hold jump, a forward
        // surface and a revive target are all given.
        var near = platforms.TestBall(new Vector3(0.1f, 4.1f), Vector3.zero, null, 1);
        Assert.Equal((0.95f, 4.1f, 2.5f, 4.5f), (near.holdJumpTargetDistance.Value, near.forwardSurfacePoint.Value,
            near.jumpTargetDistance.Value, near.reviveTargetDistance.Value), new NearComparer());

        // From the second platform the next lies two beats on: no hold jump and no revive target,
        // only a jump target.
        var far = platforms.TestBall(new Vector3(1.1f, 4.1f), Vector3.zero, null, 1);
        Assert.Null(far.holdJumpTargetDistance);
        Assert.Equal(3.5f, far.jumpTargetDistance.Value, 2);
        Assert.Null(far.reviveTargetDistance);

        Assert.Equal(3.5f, platforms.TestBall(new Vector3(3.1f, 4.6f), Vector3.zero, null, 1).jumpTargetDistance.Value, 2);
        // Only the three oldest platforms are looked at: the last one counts once the first is erased.
        Assert.Equal(1.5f, platforms.TestBall(new Vector3(5.1f, 4.1f), Vector3.zero, null, 1).jumpTargetDistance.Value, 2);
        // Erasing up to 1.5 removes the first two platforms; then no jump target is found from the
        // last one.
        platforms.EraseLeft(1.5f);
        Assert.Null(platforms.TestBall(new Vector3(5.1f, 4.1f), Vector3.zero, null, 1).jumpTargetDistance);
    }

    /// <summary>
    /// A ball on the middle of a platform of 0.8 at 4.95, a lower one a beat on, and the world moving 2 a second.
    /// </summary>
    private BallController BallBeforeALowerPlatform(float lowerHeight)
    {
        var platforms = scene.world.platformManager;
        platforms.platformLengthMin = platforms.platformLengthMax = 0.8f;
        platforms.ResetMap();
        platforms.DrawNextPlatform(4.95f, 0.05f);
        platforms.DrawNextPlatform(lowerHeight, 1.05f);
        var ball = scene.ball;
        // Speed is 2 a second; the other callbacks are left empty so only movement is tested.
        ball.Init(new Vector3(0.05f, 5), (p, next, c) => platforms.TestBall(p, next, c, 1), () => 2, () => 10,
            null, _ => { }, null, _ => { });
        return ball;
    }

    /// <summary>
    /// Half a second of frames, the ball moving on by a beat.
    /// </summary>
    private static void MoveOnABeat(BallController ball)
    {
        // 30 frames at 2 / 60 each move the world 1.0, one beat, to the lower platform at 1.05.
        for (int i = 0; i < 30; i++)
        {
            ball.MoveX(2 / 60f, 100, out _);
            Engine.Frame();
        }
    }

    [Fact]
    public void AGroundedBallRollsOntoAnAdjacentPlatformAtItsTop()
    {
        var ball = BallBeforeALowerPlatform(4.75f);
        MoveOnABeat(ball);
        // A platform only 0.2 lower is reached by rolling, and the ball ends on its top at 4.8.
        Assert.Equal((1.05f, 4.8f), (ball.transform.position.x, ball.transform.position.y), new NearComparer());
    }

    [Theory]
    [InlineData(4.05f)]
    [InlineData(4.45f)]
    public void ATapTowardsALowerPlatformABeatOnLeavesItsPlatformAndLandsOnTheLowerOne(float lowerHeight)
    {
        var ball = BallBeforeALowerPlatform(lowerHeight);
        // The frame comes first; then the Jumper is enabled, the tap pressed, and Jumper.Update
        // reads it before the ball moves on.
        Engine.Frame();
        BallController.Jumper.Enable();
        Input.Press(KeyCode.Mouse0);
        BallController.Jumper.Update();
        MoveOnABeat(ball);
        Assert.Equal((1.05f, lowerHeight + 0.05f), (ball.transform.position.x, ball.transform.position.y), new NearComparer());
        // Still the tap's jump, not an automatic one from the edge.
        Assert.NotNull(BallController.Jumper.LastJumpEccentricity);
    }

    [Theory]
    [InlineData(typeof(StaticSpikesObstacle))]
    [InlineData(typeof(AxeObstacle))]
    [InlineData(typeof(AppearingSpikeRightObstacle))]
    public void JumpsFromNearTheMiddleClearObstaclesAndTheTutorialNeverHits(Type type)
    {
        // TestHit takes the jump's eccentricity, null where no jump was made.
        var obstacle = (Obstacle) new GameObject("Obstacle").AddComponent(type);
        GameState.Current = GameState.State.Play;
        // In Play, eccentricities within 0.3 of the middle clear the obstacle; 0.31 either way, or
        // no jump, hits.
        Assert.Equal(new[] { false, false, true, true, true },
            new float?[] { -0.3f, 0.3f, 0.31f, -0.31f, null }.Select(obstacle.TestHit));
        GameState.Current = GameState.State.Tutorial;
        Assert.False(obstacle.TestHit(null));
    }

    [Fact]
    public void TheWebHoldsTheBallWhereItHits()
    {
        // Level 0 is set complete so that it runs in Play, not Tutorial.
        Level(0).ActualStatus = LevelsData.Status.Complete;
        StartLevel(0);
        GameScene.Run(1);
        var web = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/Obstacles/WebAbove"));
        // The web is put 0.25 above the ball; after one frame the ball is held there and the run
        // ends in End.
        web.transform.position = scene.ball.transform.position + Vector3.up * 0.25f;
        Engine.Frame();
        var stuckAt = scene.ball.transform.position;
        GameScene.Run(1);
        Assert.Equal(GameState.State.End, GameState.Current);
        // Compared as text, so the position must match to the printed precision.
        Assert.Equal(stuckAt.ToString(), scene.ball.transform.position.ToString());
    }

    [Fact]
    public void UIControllerGoesBackThroughItsHistoryAndCutsItAtARepeatedScreen()
    {
        var ui = scene.ui;
        ui.Show(UIController.ScreenType.LevelSelect);
        ui.Show(UIController.ScreenType.Settings);
        // Back from Settings returns to LevelSelect once the half second of transition is over.
        ui.ShowPrevious();
        GameScene.Run(0.5f);
        Assert.Equal(new[] { "LevelSelect" }, Screens);

        ui.Show(UIController.ScreenType.LevelLoading);
        // MainMenu, the first screen, is shown again, so the history is cut back to it and going
        // back stays on MainMenu.
        ui.Show(UIController.ScreenType.MainMenu);
        ui.ShowPrevious();
        GameScene.Run(0.5f);
        Assert.Equal(new[] { "MainMenu" }, Screens);
    }

    [Fact]
    public void ShowHideEventsKeepTheirOrderAndAHideKillsTheShowTween()
    {
        var screen = scene.ui.screens.First(s => s.type == UIController.ScreenType.BallSelect);
        var events = new List<ShowHideEvent>();
        foreach (var @event in Enum.GetValues<ShowHideEvent>())
            screen.Subscribe(@event, () => events.Add(@event));
        // The hide comes at 0.2 s, before the 0.5 s show ends, so AfterShow never fires; the last
        // Show with no time gives BeforeShow and AfterShow at once.
        screen.Show(0.5f);
        GameScene.Run(0.2f);
        screen.Hide(0.5f);
        GameScene.Run(1);
        screen.Show();
        Assert.Equal(new[] { ShowHideEvent.BeforeShow, ShowHideEvent.BeforeHide, ShowHideEvent.AfterHide, ShowHideEvent.BeforeShow, ShowHideEvent.AfterShow }, events);

        // With every subscription removed, a further Hide adds no events.
        screen.UnsubscribeAll();
        screen.Hide();
        Assert.Equal(5, events.Count);
    }
}
