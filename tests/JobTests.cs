/*
 * Each fact drives the scene that the GameTest base builds, much as a player would, and then
 * checks what shows or changes: the listed screens, the texts in scene.Describe, the "Open URL"
 * lines in output, coins, level statuses and positions. Time moves only through GameScene.Run and
 * Engine.Frame, so a check that follows a show, hide or tween first runs for at least that
 * animation's length. LevelsData, MoneyManager.Instance and InAppController.Instance are statics
 * that outlast Rebuild, which is how a purchase, status or language is set and then read back in a
 * new scene. The last three facts use the DOTween example components and the log switch apart from
 * the menus.
 */
using System.Linq;
using DG.Tweening;
using UnityEngine;
using Xunit;

/// <summary>
/// One test a job, through the scene that the example builds.
/// </summary>
public class JobTests : GameTest
{
    [Fact]
    public void MainMenuLeadsToEachScreenAndHidesVipFromSubscribers()
    {
        Assert.Equal(new[] { "MainMenu" }, Screens);
        Assert.Equal(150, Screen<MainMenuUI>().bannerZone.minHeight);
        // Each pass must end back on MainMenu: ShowPrevious goes back, and the half second lets
        // that transition finish before the next click.
        foreach (var (button, screen) in new[] { ("ButtonPlay", "LevelSelect"), ("ButtonBalls", "BallSelect"), ("ButtonVIP", "Subscription"), ("ButtonSettings", "Settings") })
        {
            Click(button);
            Assert.Equal(new[] { screen }, Screens);
            scene.ui.ShowPrevious();
            GameScene.Run(0.5f);
        }
        // Opening a link is seen only as an "Open URL:" line in the captured output.
        Click("ButtonInstagram");
        Assert.Contains("Open URL: https://www.instagram.com/", output.ToString());

        // With the VIP subscription bought and the scene rebuilt, ButtonVIP can no longer be
        // clicked (scene.Click gives false), and level index 3, the VIP level ("Level 4 ... VIP"
        // in the level select test), reads as Unlocked.
        InAppController.Instance.IsPurchasedVipSub = true;
        Rebuild();
        Assert.False(scene.Click("ButtonVIP"));
        LevelsData.CurrentIndex = 3;
        Assert.Equal(LevelsData.Status.Unlocked, LevelsData.Current.ActualStatus);
    }

    [Fact]
    public void SettingsRateLinkAndOfferOrCancelTheSubscription()
    {
        Click("ButtonSettings");
        Click("ButtonRateUs");
        Click("ButtonPolicy");
        Click("ButtonMoreGames");
        // With no subscription this button opens the Subscription screen and logs no URL; once
        // IsPurchasedVipSub is set, the same button stays on Settings and opens the store's
        // subscription page instead.
        Click("ButtonSubscription");
        Assert.Equal(new[] { "Subscription" }, Screens);
        Click("ShowPrevious");
        InAppController.Instance.IsPurchasedVipSub = true;
        Click("ButtonSubscription");
        Assert.Equal(new[] { "Settings" }, Screens);
        // The URLs come in click order: rate, policy, more games, then the subscription page from
        // the second subscription click only.
        Assert.Equal(new[] { "market://details", "https://example.com/privacy", "https://example.com/games", "https://play.google.com/store/account/subscriptions" },
            output.ToString().Split('\n').Where(l => l.StartsWith("Open URL: ")).Select(l => l.Substring(10).Trim()));
        Click("ButtonClose");
        Assert.Equal(new[] { "MainMenu" }, Screens);
    }

    [Fact]
    public void SoundAndMusicTogglesReachTheSoundsAndTheMusic()
    {
        // The coin sound is taken before the toggles; RegisterChange(1) plays it only while sound
        // is on, which is what the two isPlaying checks read.
        var coinSound = MoneyManager.Instance.coinSound;
        Click("ButtonSettings");
        Click("ButtonSound");
        MoneyManager.Instance.RegisterChange(1);
        Assert.False(coinSound.source.isPlaying);
        Assert.Contains("Sound: off", scene.Describe());
        Click("ButtonSound");
        MoneyManager.Instance.RegisterChange(1);
        Assert.True(coinSound.source.isPlaying);

        Click("ButtonMusic");
        // The music toggle works on the music source's volume, 0 for off and 1 for on, not on
        // isPlaying.
        Assert.Equal(0, scene.world.gameMusic.musicSource.volume);
        Click("ButtonMusic");
        Assert.Equal(1, scene.world.gameMusic.musicSource.volume);
    }

    [Fact]
    public void LevelSelectShowsCyclesAndUnlocksLevels()
    {
        Click("ButtonPlay");
        Assert.Contains("Texts: Level 1 | BEGINNER | status: Unlocked", scene.Describe());
        // With four levels, Prev from Level 1 wraps round to Level 4, the VIP one, whose subscribe
        // button leads to the Subscription screen.
        Click("ButtonLevelPrev");
        Assert.Contains("Texts: Level 4 | DIVINITY | status: VIP", scene.Describe());
        Click("ButtonSubscribe");
        Assert.Equal(new[] { "Subscription" }, Screens);
        Click("ShowPrevious");
        // Two steps on from Level 4 wrap through Level 1 to Level 2, which is Locked at a price of
        // 10 coins.
        Click("ButtonLevelNext");
        Click("ButtonLevelNext");
        Assert.Contains("Texts: Level 2 | NONPRO | status: Locked | 10", scene.Describe());

        // With 0 coins the unlock asks for an ad; Yes grants exactly the 10 coins, and the second
        // unlock spends them all, back to 0.
        Click("ButtonUnlock");
        Assert.Contains("Not enough coins. Watch an ad for 10 coins?", scene.Describe());
        Click("ButtonYes");
        Assert.Equal(10, MoneyManager.Instance.Currency);
        Click("ButtonUnlock");
        Assert.Equal(0, MoneyManager.Instance.Currency);
        Assert.Contains("status: Unlocked", scene.Describe());

        Click("ButtonLevelNext");
        // Level 3 starts AdsLocked (see the rule tests), and watching the ad is what unlocks it
        // here.
        Click("ButtonAds");
        Assert.Contains("Texts: Level 3 | PROFESSIONAL | status: Unlocked", scene.Describe());
        Click("ButtonStart");
        Assert.Equal(new[] { "LevelLoading" }, Screens);
    }

    [Fact]
    public void LoadingShowsAHintForThreeSecondsThenTheGame()
    {
        Click("ButtonPlay");
        Click("ButtonStart");
        Assert.StartsWith("Texts: ", scene.Describe().Split('\n')[1]);
        Assert.Contains(Screen<LevelLoadingUI>().hintText.text, new[] { "Tap when the ball is in the middle of a platform.",
            "Platforms stand on the strong beats of the music.", "Collect coins to unlock new levels." });
        // The loading screen lasts three seconds: still shown at 2.5 s, replaced by Gameplay by
        // 3.0 s, with the game waiting in Ready.
        GameScene.Run(2.5f);
        Assert.Equal(new[] { "LevelLoading" }, Screens);
        GameScene.Run(0.5f);
        Assert.Equal(new[] { "Gameplay" }, Screens);
        Assert.Equal(GameState.State.Ready, GameState.Current);
    }

    [Fact]
    public void LevelBuildPutsAPlatformOnEachStrongBeatAfterTheFirstAndLinksItsObjects()
    {
        scene.world.InitLevel();
        var audio = LevelsData.CurrentConfig.audio;
        // The first bound is skipped on both sides: the platforms and strong beats are then paired
        // from the second one on.
        var platformOperator = scene.world.platformManager.GetPlatformOperator(() => 1);
        var platforms = platformOperator.ActivePlatformBounds().Skip(1)
            .Select(b => (platformOperator.CellToWorld(b.min).x + platformOperator.CellToWorld(b.max).x) / 2).ToList();
        // A strong beat's sample count becomes a position in beats: its samples after the first
        // tact's offset, divided by the samples in a beat.
        var beats = audio.tacts.SelectMany(t => t.StrongBeatSamples).Skip(1)
            .Select(s => (float) (s - audio.samplesOffsetBeforeFirstTact) / audio.samplesPerBeat).ToList();
        Assert.Equal(beats.Count, platforms.Count);
        // Every platform must sit at the first pair's offset from its beat, within 0.15, so
        // platforms lie one world unit a beat apart, shifted alike.
        Assert.All(platforms.Zip(beats, (x, beat) => x - beat), offset => Assert.InRange(offset, platforms[0] - beats[0] - 0.15f, platforms[0] - beats[0] + 0.15f));
        Assert.NotEqual(0, scene.world.obstaclesGroup.childCount);
        Assert.InRange(scene.world.coinsGroup.childCount, 8, 12);

        // One EraseLeft(1000) a platform, the skipped first one included, to clear the whole map.
        for (int i = 0; i <= platforms.Count; i++)
            scene.world.platformManager.EraseLeft(1000);
        // Destroy takes effect at the end of a frame, so the groups only empty after this frame.
        Engine.Frame();
        Assert.Equal(0, scene.world.obstaclesGroup.childCount + scene.world.coinsGroup.childCount);
    }

    [Fact]
    public void TapsOnTheBeatCarryTheBallToTheEndOfTheMusicAndCompleteTheLevel()
    {
        // Play(true) hits every beat; the level ends complete, its dialog offers a replay, and the
        // coins picked up on the way leave the total above 0.
        StartLevel(0);
        Play(true);
        Assert.Equal(LevelsData.Status.Complete, LevelsData.Current.ActualStatus);
        Assert.Equal("Level complete! Play again?", scene.dialog.mainText.text);
        Assert.True(MoneyManager.Instance.Currency > 0);
    }

    [Fact]
    public void AMissLosesAndTheDialogOffersAReplay()
    {
        StartLevel(0);
        Play(false);
        Assert.Equal(GameState.State.End, GameState.Current);
        // A lost run leaves the level's status as it was, Unlocked, and Yes loads the level again.
        Assert.Equal(LevelsData.Status.Unlocked, LevelsData.Current.ActualStatus);
        Assert.Equal("The ball is lost. Try again?", scene.dialog.mainText.text);
        Click("ButtonYes");
        Assert.Equal(new[] { "LevelLoading" }, Screens);
    }

    [Fact]
    public void ThePremiumInAppDoublesCoinsAndUnlocksEveryLevel()
    {
        foreach (bool premium in new[] { false, true })
        {
            InAppController.Instance.IsPurchasedPremiumInapp = premium;
            // A coin put 0.25 above the ball is picked up within one frame; it gives 1 coin
            // without the premium in-app and 2 with it, so the total is 3.
            var coin = Object.Instantiate(scene.world.coinPrefab);
            coin.transform.position = scene.ball.transform.position + Vector3.up * 0.25f;
            Engine.Frame();
            Assert.False(coin.activeSelf);
        }
        Assert.Equal(3, MoneyManager.Instance.Currency);

        Rebuild();
        // After Rebuild, level index 1, which starts Locked, reads as Unlocked under premium.
        LevelsData.CurrentIndex = 1;
        Assert.Equal(LevelsData.Status.Unlocked, LevelsData.Current.ActualStatus);
    }

    [Fact]
    public void TheFirstLevelRunsAsTheTutorialUntilComplete()
    {
        StartLevel(0);
        Assert.Equal(GameState.State.Tutorial, GameState.Current);
        // Level 0 starts in Tutorial state while not complete, and its hint toast is up by 0.7 s.
        GameScene.Run(0.7f);
        Assert.Equal("Tap to jump on the beat!", scene.toast.text.text);

        // Once level 0 is complete and the scene rebuilt, it starts in Play, and no toast shows
        // even after 1.2 s.
        LevelsData.Current.ActualStatus = LevelsData.Status.Complete;
        Rebuild();
        StartLevel(0);
        Assert.Equal(GameState.State.Play, GameState.Current);
        GameScene.Run(1.2f);
        Assert.Empty(scene.toast.text.text);
    }

    [Fact]
    public void TheMusicReachesItsFirstTactWhenTheBallReachesTheFirstBeat()
    {
        var music = scene.world.gameMusic;
        // Set before StartLevel so that the level is built with it.
        music.beatsInUnityMeter = 2;
        StartLevel(0);
        // At most three seconds of frames (60 a second), stopping as soon as the dynamic group has
        // first moved.
        for (int i = 0; i < 60 * 3 && scene.world.dynamicGroup.position.x == 0; i++)
            Engine.Frame();
        var audio = LevelsData.CurrentConfig.audio;
        // The music must then stand at the first tact's offset, give or take 300 samples.
        Assert.InRange(music.musicSource.timeSamples, audio.samplesOffsetBeforeFirstTact - 300, audio.samplesOffsetBeforeFirstTact + 300);
    }

    [Fact]
    public void PauseStopsTheRunAndTheMusicAndResumeRestartsThem()
    {
        StartLevel(0);
        GameScene.Run(0.5f);
        var music = scene.world.gameMusic.musicSource;
        // The pause is raised as Unity raises it, by broadcasting OnApplicationPause, and takes
        // effect by the next half second.
        Engine.Broadcast("OnApplicationPause", true);
        GameScene.Run(0.5f);
        Assert.Equal(GameState.State.Pause, GameState.Current);
        (int samples, float x) = (music.timeSamples, scene.ball.transform.position.x);
        // A whole second in Pause must change neither the music's sample position nor the ball's
        // x.
        GameScene.Run(1);
        Assert.Equal((samples, x), (music.timeSamples, scene.ball.transform.position.x));

        Engine.Broadcast("OnApplicationPause", false);
        GameScene.Run(0.5f);
        // Resuming returns to the state before the pause, Tutorial on this first level, and the
        // music plays on past where it stopped.
        Assert.Equal(GameState.State.Tutorial, GameState.Current);
        Assert.True(music.timeSamples > samples);
    }

    [Fact]
    public void DialogButtonsRunTheirOptionsAndBackReachesOnlyTheTopPopup()
    {
        int yes = 0, no = 0;
        scene.dialog.Define("Sure?", new UIDialog.Option { type = UIDialog.OptionType.Yes, action = () => yes++ },
            new UIDialog.Option { type = UIDialog.OptionType.No, action = () => no++ });
        scene.dialog.ShowByAnimation();
        scene.toast.Show("Toast", 5);
        GameScene.Run(0.5f);
        // The toast lies over the dialog, so this Escape reaches only the toast and the dialog's
        // No action does not run.
        Press(KeyCode.Escape);
        Assert.Equal(0, no);
        scene.toast.HideByAnimation();
        // With the toast gone, Escape reaches the dialog and runs its No option, the first of the
        // two counted in no.
        Press(KeyCode.Escape);
        Click("ButtonYes");
        Click("ButtonNo");
        Assert.Equal((1, 2), (yes, no));

        // Defining the dialog again with no options drops the old actions, so Yes no longer
        // counts.
        scene.dialog.Define("Again?");
        Click("ButtonYes");
        Assert.Equal(1, yes);
    }

    [Fact]
    public void ToastSlidesInAndHidesAfterItsTime()
    {
        var rect = (RectTransform) scene.toast.transform;
        scene.toast.Show("Hello", CustomToast.SHORT_TIME);
        Engine.Frame();
        // One frame into the show the toast is between its hidden y of -200 and a quarter of the
        // way up.
        Assert.InRange(rect.anchoredPosition.y, -200, -150);
        // The slide in is over within 0.25 s, and 0.1 s before the shown time ends the toast is
        // still fully in at y 0 and alpha 1.
        GameScene.Run(0.25f + CustomToast.SHORT_TIME - 0.1f);
        Assert.Equal((0f, 1f), (rect.anchoredPosition.y, scene.toast.GetComponent<CanvasGroup>().alpha));
        GameScene.Run(0.5f);
        Assert.Equal((-200f, 0f), (rect.anchoredPosition.y, scene.toast.GetComponent<CanvasGroup>().alpha));
    }

    [Fact]
    public void PopupGrowsOnShowAndShrinksOnHide()
    {
        var dialog = scene.dialog;
        dialog.ShowByAnimation();
        Engine.Frame();
        // One frame in, the popup is part way grown, and IsActive stays false until the show
        // animation ends.
        Assert.InRange(dialog.transform.localScale.x, 0.01f, 0.5f);
        Assert.False(dialog.IsActive);
        GameScene.Run(0.3f);
        Assert.Equal((1f, 1f), (dialog.transform.localScale.x, dialog.GetComponent<CanvasGroup>().alpha));
        Assert.True(dialog.IsActive);
        dialog.HideByAnimation();
        // A hide clears IsActive at once, before its animation shrinks the popup to scale 0 and
        // alpha 0.
        Assert.False(dialog.IsActive);
        GameScene.Run(0.3f);
        Assert.Equal((0f, 0f), (dialog.transform.localScale.x, dialog.GetComponent<CanvasGroup>().alpha));
    }

    [Fact]
    public void OnlyTheObjectOfTheGamesLanguageShows()
    {
        DTools.DLocalizationManager.Instance.language = "ru";
        Rebuild();
        // Only the object for the language set before Rebuild shows, and level titles come in that
        // language too.
        Assert.Contains("Texts: logo (ru)\n", scene.Describe());
        Click("ButtonPlay");
        Assert.Contains("Уровень 1", scene.Describe());
    }

    [Fact]
    public void DOTweenBasicsMoveBackAndForth()
    {
        // The Basics component gets its cubes right after AddComponent, before the first frame
        // runs it.
        var basics = new GameObject("Basics").AddComponent<Basics>();
        basics.cubeA = new GameObject("A").transform;
        basics.cubeB = new GameObject("B").transform;
        GameScene.Run(1);
        // After one second both cubes reach (-2, 2), and after a second more cube A is back at the
        // origin.
        Assert.Equal((-2, 2), (basics.cubeA.position.x, basics.cubeA.position.y), Near);
        Assert.Equal((-2, 2), (basics.cubeB.position.x, basics.cubeB.position.y), Near);
        GameScene.Run(1);
        Assert.Equal((0, 0), (basics.cubeA.position.x, basics.cubeA.position.y), Near);
    }

    [Fact]
    public void DOTweenSequencesPlayInOrderAndFourYoyoLoopsEndAtTheStart()
    {
        var sequences = new GameObject("Sequences").AddComponent<Sequences>();
        var target = sequences.target = new GameObject("Target").transform;
        GameScene.Run(2);
        // Two seconds in, the sequence has moved, turned and squashed the target; by 8.1 s it
        // stands back at the origin, unturned, at scale 1.
        Assert.Equal((4, 2, 135, 0.2f), (target.position.x, target.position.y, target.eulerAngles.y, target.localScale.y), Near);
        GameScene.Run(6.1f);
        Assert.Equal((0, 0, 0, 1), (target.position.x, target.position.y, target.eulerAngles.y, target.localScale.y), Near);
    }

    /// <summary>
    /// Compares the tuples' numbers with a tolerance, so tween results need not match exactly.
    /// </summary>
    private static readonly NearComparer Near = new NearComparer();

    [Fact]
    public void NoDebugLogsTurnsTheLogsOff()
    {
        // The built scene leaves Unity's logger turned off.
        Assert.False(Debug.unityLogger.logEnabled);
    }
}
