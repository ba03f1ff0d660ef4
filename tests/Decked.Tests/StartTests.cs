using Decked.Lib.Enums;
using Xunit;

namespace Decked.Tests;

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
        _fixture.RunFrames(10);

        Assert.Equal(UiTypes.Title, _fixture.Game.Decked.EntityManager.UiType);
    }
}
