/*
 * Checks that the shared game fixture reports the title screen as the screen the game starts on.
 */
using Decked.Lib.Enums;
using Xunit;

namespace Decked.Tests;

/// <summary>
/// xUnit shares one fixture across the "Game" collection and runs its classes one at a time.
/// </summary>
[Collection("Game")]
public class StartTests
{
    private readonly GameFixture _fixture;

    public StartTests(GameFixture fixture)
    {
        _fixture = fixture;
    }

    [Fact]
    public void GameStartsOnTheTitleScreen()
    {
        Assert.Equal(UiTypes.Title, _fixture.StartScreen);
    }
}
