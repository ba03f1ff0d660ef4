using System;
using System.IO;
using Decked.DesktopGL;
using Xunit;

namespace Decked.Tests;

/// <summary>
/// The real game in a window (under xvfb-run), started once and shared by the tests that drive it,
/// with its save file in a folder of the tests' own.
/// </summary>
public sealed class GameFixture : IDisposable
{
    public DeckedGame Game { get; }

    public GameFixture()
    {
        UseTestSaveFolder();
        Game = new DeckedGame();
        RunFrames(5);
    }

    internal static void UseTestSaveFolder()
    {
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), $"decked-tests-{Environment.ProcessId}"));
    }

    public void RunFrames(int count)
    {
        for (var i = 0; i < count; i++)
        {
            Game.RunOneFrame();
        }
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
