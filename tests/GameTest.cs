using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Tuples of numbers equal within a hundredth.
/// </summary>
public class NearComparer : System.Collections.Generic.IEqualityComparer<System.Runtime.CompilerServices.ITuple>
{
    public bool Equals(System.Runtime.CompilerServices.ITuple a, System.Runtime.CompilerServices.ITuple b) =>
        a.Length == b.Length && Enumerable.Range(0, a.Length).All(i => Math.Abs(Convert.ToSingle(a[i]) - Convert.ToSingle(b[i])) < 0.01f);

    public int GetHashCode(System.Runtime.CompilerServices.ITuple t) => 0;
}

/// <summary>
/// Each test starts from a new scene, empty PlayerPrefs, nothing bought and the first frames run.
/// </summary>
public abstract class GameTest
{
    protected GameScene scene;
    protected readonly StringWriter output = new StringWriter();

    protected GameTest()
    {
        PlayerPrefs.DeleteAll();
        InAppController.Instance.IsPurchasedVipSub = InAppController.Instance.IsPurchasedPremiumInapp = false;
        DTools.DLocalizationManager.Instance.language = "en";
        UnityEngine.Random.InitState(1);
        Console.SetOut(output);
        Rebuild();
    }

    protected void Rebuild()
    {
        Engine.Reset();
        foreach (var name in new[] { "m_instance", "m_currentIndex" })
            typeof(LevelsData).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        scene = GameScene.Build();
        GameScene.Run(0.5f);
    }

    /// <summary>
    /// The visible screens and popups.
    /// </summary>
    protected string[] Screens => scene.Describe().Split('\n')[0].Substring("Screens: ".Length).Split(", ");

    protected T Screen<T>() where T : UIScreen => scene.ui.screens.OfType<T>().Single();

    protected void Click(string name)
    {
        Assert.True(scene.Click(name), name);
        GameScene.Run(0.5f);
    }

    protected static void Press(KeyCode key)
    {
        Input.Press(key);
        Engine.Frame();
    }

    /// <summary>
    /// Through the level select and the loading screen, then the tap that starts the run.
    /// </summary>
    protected void StartLevel(int index)
    {
        LevelsData.CurrentIndex = index;
        Click("ButtonPlay");
        Click("ButtonStart");
        GameScene.Run(3.5f);
        Press(KeyCode.Mouse0);
    }

    /// <summary>
    /// Runs until the level ends; with taps, one whenever the ball stands past the middle of a
    /// platform, which is where the beat falls.
    /// </summary>
    protected void Play(bool tapOnTheBeat)
    {
        var platformOperator = scene.world.platformManager.GetPlatformOperator(() => 1);
        var platforms = platformOperator.ActivePlatformBounds()
            .Select(b => (left: platformOperator.CellToWorld(b.min).x, right: platformOperator.CellToWorld(b.max).x)).ToList();
        float lastY = float.NaN;
        for (int i = 0; i < 60 * 40 && GameState.Current != GameState.State.End; i++)
        {
            var position = scene.ball.transform.position;
            if (tapOnTheBeat && position.y == lastY && platforms.Any(p => (p.left + p.right) / 2 <= position.x && position.x <= p.right))
                Input.Press(KeyCode.Mouse0);
            lastY = position.y;
            Engine.Frame();
        }
        GameScene.Run(0.5f);
    }
}
