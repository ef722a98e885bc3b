using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Shows one screen at a time and keeps the way back.
/// </summary>
public class UIController : MonoBehaviour
{
    public enum ScreenType
    {
        MainMenu,
        LevelSelect,
        BallSelect,
        Subscription,
        Settings,
        LevelLoading,
        Gameplay
    }

    public static UIController Instance { get; private set; }

    public UIScreen[] screens;
    public float bannerHeight;
    public float fadeTime = 0.25f;

    private readonly List<ScreenType> history = new List<ScreenType>();

    private void Awake() => Instance = this;

    private void Start()
    {
        foreach (var screen in screens)
            screen.Hide();

        Show(ScreenType.MainMenu);
    }

    /// <summary>
    /// A type already in the history cuts the history back to it, so going back never loops.
    /// </summary>
    public void Show(ScreenType type)
    {
        if (history.Count > 0)
            GetScreen(history.Last()).Hide(fadeTime);

        int index = history.IndexOf(type);
        if (index >= 0)
            history.RemoveRange(index + 1, history.Count - index - 1);
        else
            history.Add(type);

        GetScreen(type).Show(fadeTime);
    }

    public void ShowPrevious()
    {
        if (history.Count > 1)
            Show(history[history.Count - 2]);
    }

    private UIScreen GetScreen(ScreenType type) => screens.First(s => s.type == type);
}
