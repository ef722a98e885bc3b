/// <summary>
/// Holds the current game state globally, with one slot that Preserve copies into and Restore
/// copies back from, so only the latest preserved state survives.
/// </summary>
public static class GameState {
    private static State PreservedState { get; set; }

    public static State Current { get; set; }

    public static void Preserve() {
        PreservedState = Current;
    }

    public static void Restore() {
        Current = PreservedState;
    }

    public enum State {
        Menu,
        Pause,
        Tutorial,
        Ready,
        Play,
        End
    }
}
