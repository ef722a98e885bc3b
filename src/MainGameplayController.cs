/*
 * Moves GameState through Menu, Ready, Tutorial or Play, End and Pause. The loading screen sets
 * ReadyToStart, Update builds the level on the next frame and then waits for a mouse press to
 * start it, and the world's OnGameOver ends it with a dialog leading to loading or level select.
 * Start wires the world's tutorial, jump and game-over callbacks, so they must exist before the
 * world raises them.
 */
using DG.Tweening;
using DTools;
using UnityEngine;

/// <summary>
/// The game's start: joins the world's callbacks and runs a level from the loading screen to its
/// end.
/// </summary>
public class MainGameplayController : MonoBehaviour
{
    private const float PAUSE_FADE_TIME = 0.25f;

    public static MainGameplayController Instance { get; private set; }

    public WorldDispatcher world;
    public CustomToast toast;
    public UIDialog dialog;
    public AudioComponent goodJumpSound;

    /// <summary>
    /// Set by the loading screen: the level is built on the next frame and waits for a tap.
    /// </summary>
    public bool ReadyToStart { get; set; }

    private void Awake() => Instance = this;

    private void Start()
    {
        GameState.Current = GameState.State.Menu;

        // VIP availability and the premium unlock are read once, at Start.
        LevelsData.SetVipAvailable(InAppController.Instance.IsPurchasedVipSub);
        if (InAppController.Instance.IsPurchasedPremiumInapp)
            LevelsData.UnlockAll();

        world.CallStartTutorial = () => ShowTutorialHint("tutorial_start");
        world.CallFallTutorial = () => ShowTutorialHint("tutorial_fall");
        world.CallAutoJumpTutorial = () => ShowTutorialHint("tutorial_auto_jump");
        world.OnGoodJump = goodJumpSound.Execute;
        world.OnGameOver = OnGameOver;
    }

    private void Update()
    {
        // The flag is consumed on the frame it is seen; because of the else-if, a press on that
        // same frame cannot start the level.
        if (ReadyToStart)
        {
            ReadyToStart = false;
            world.InitLevel();
            GameState.Current = GameState.State.Ready;
        }
        else if (GameState.Current == GameState.State.Ready && Input.GetMouseButtonDown(0))
        {
            world.StartLevel();
            // Until the first level is complete it runs as the tutorial, where obstacles never hit.
            bool isTutorial = LevelsData.CurrentIndex == 0 && LevelsData.Current.ActualStatus != LevelsData.Status.Complete;
            GameState.Current = isTutorial ? GameState.State.Tutorial : GameState.State.Play;
        }
    }

    private void ShowTutorialHint(string key)
    {
        // Tutorial hints appear only in the Tutorial state; in Play the world's tutorial callbacks
        // do nothing.
        if (GameState.Current == GameState.State.Tutorial)
            toast.Show(DLocalizationManager.Instance.GetLocalText(key), CustomToast.SHORT_TIME);
    }

    private void OnGameOver(bool isWin)
    {
        // End is set first so that Update no longer treats the level as running while the dialog
        // shows.
        GameState.Current = GameState.State.End;
        world.gameMusic.Stop();

        // Only a win marks the level Complete; a loss leaves its status as it was.
        if (isWin)
            LevelsData.Current.ActualStatus = LevelsData.Status.Complete;

        dialog.Define(DLocalizationManager.Instance.GetLocalText(isWin ? "level_won" : "level_lost"),
            new UIDialog.Option { type = UIDialog.OptionType.Yes, action = () => CloseDialogAndShow(UIController.ScreenType.LevelLoading) },
            new UIDialog.Option { type = UIDialog.OptionType.No, action = () => CloseDialogAndShow(UIController.ScreenType.LevelSelect) });
        dialog.ShowByAnimation();
    }

    private void CloseDialogAndShow(UIController.ScreenType screen)
    {
        dialog.HideByAnimation();
        UIController.Instance.Show(screen);
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        // Only a running level pauses; Preserve saves Play or Tutorial before Pause replaces it.
        if (pauseStatus && (GameState.Current == GameState.State.Play || GameState.Current == GameState.State.Tutorial))
        {
            GameState.Preserve();
            GameState.Current = GameState.State.Pause;
            world.gameMusic.Pause(PAUSE_FADE_TIME, Ease.OutQuad);
        }
        else if (!pauseStatus && GameState.Current == GameState.State.Pause)
        {
            // The saved state comes back only when the 0.25 s music fade ends, so the state stays
            // Pause during the fade.
            world.gameMusic.UnPause(PAUSE_FADE_TIME, Ease.InQuad, GameState.Restore);
        }
    }
}
