using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Coroutine;
using Decked.DesktopGL;
using Decked.Lib.Core.UserInterface;
using Decked.Lib.Enums;
using MLEM.Ui.Elements;
using Xunit;

namespace Decked.Tests;

/// <summary>
/// The real game in a window (under xvfb-run), started once and shared by the tests that drive it,
/// with its save file in a folder of the tests' own.
/// </summary>
public sealed class GameFixture : IDisposable
{
    public DeckedGame Game { get; }

    /// <summary>
    /// The screen the game shows after its first frames.
    /// </summary>
    public UiTypes StartScreen { get; }

    public GameFixture()
    {
        UseTestSaveFolder();
        Game = new DeckedGame();
        RunFrames(15);
        StartScreen = Game.Decked.EntityManager.UiType;
    }

    internal static void UseTestSaveFolder()
    {
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), $"decked-tests-{Environment.ProcessId}"));
    }

    /// <summary>
    /// Plays out whatever an earlier test left running, such as an enemy phase or a fade, and
    /// removes a battle it left.
    /// </summary>
    public void Reset()
    {
        for (var i = 0; i < 10; i++)
        {
            CoroutineHandler.Tick(60);
        }

        Game.Decked.EntityManager.RemoveBattleUi();
        RunFrames(1);
    }

    /// <summary>
    /// Lets the game's waits pass: each time, the coroutines advance by the seconds given and one
    /// frame runs.
    /// </summary>
    public void Play(int times, double seconds)
    {
        for (var i = 0; i < times; i++)
        {
            CoroutineHandler.Tick(seconds);
            RunFrames(1);
        }
    }

    /// <summary>
    /// The newest live Button component with that text or image.
    /// </summary>
    public Lib.Components.Button Button(string textOrImage)
    {
        return Game.Decked.World.EntityManager.ActiveEntities
            .Select(p => p.GetComponent<Lib.Components.Button>())
            .Last(p => p != null && (p.ButtonText == textOrImage || p.ButtonImage == textOrImage));
    }

    public void RunFrames(int count)
    {
        for (var i = 0; i < count; i++)
        {
            Game.RunOneFrame();
        }
    }

    /// <summary>
    /// The elements of the newest live screen of that type, found through its root panel.
    /// </summary>
    public List<T> Elements<T>(UiTypes uiType) where T : Element
    {
        var ui = Game.Decked.World.EntityManager.ActiveEntities
            .Select(p => p.GetComponent<Ui>())
            .Last(p => p != null && p.UiType == uiType);
        var root = (Element)typeof(Ui).GetField("_root", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ui);
        return Descendants(root).OfType<T>().ToList();
    }

    private static IEnumerable<Element> Descendants(Element element)
    {
        return element.GetChildren().SelectMany(p => Descendants(p).Prepend(p));
    }

    public void Dispose()
    {
        Game.Dispose();
    }
}

[CollectionDefinition("Game")]
public class GameCollection : ICollectionFixture<GameFixture>
{
}
