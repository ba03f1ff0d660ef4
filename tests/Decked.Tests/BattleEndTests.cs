/*
 * Drives battles to their end through the shared game window and checks what a win, a loss and the
 * end of a run record. Each battle test starts one through BattleTests.StartBattle, queues a turn
 * or a coroutine, and lets it finish with _fixture.Play before reading GameManager's player data
 * and the screen shown. The run-end test builds a PlayerData of its own, with no window.
 */
using System.Linq;
using Coroutine;
using Decked.Lib.Core;
using Decked.Lib.Enums;
using Decked.Lib.GameObjects;
using Xunit;

namespace Decked.Tests;

[Collection("Game")]
public class BattleEndTests
{
    private readonly GameFixture _fixture;

    public BattleEndTests(GameFixture fixture)
    {
        _fixture = fixture;
        // Reset runs before every test because the game is shared: it finishes coroutines an
        // earlier test left running and removes any battle it left.
        _fixture.Reset();
    }

    [Fact]
    public void WonBattleCountsTheWinAndFiresAtBattleEndActions()
    {
        var player = BattleTests.StartBattle(_fixture, PlayerTypes.Cyborg);
        var decked = _fixture.Game.Decked;
        // The win count is read first and the test only requires it to grow, since earlier tests
        // in the collection may already have counted wins.
        var wins = GameManager.Get().PlayerData.NumberOfWins;
        // Every enemy drops to 1 health, so the Sweep played next can end the battle in one card.
        decked.EntityManager.GetEnemies(player).ForEach(p => p.CurrentHealth = 1);

        // Cool Down gives 2 super when the battle ends.
        player.TakeTurn(player, BattleTests.Card("Cool Down"));
        _fixture.Play(2, 1);
        // The super from Cool Down must not arrive while the battle is still running.
        Assert.Equal(0, player.SuperBar);
        player.TakeTurn(null, BattleTests.Card("Sweep"));
        _fixture.Play(2, 1);

        Assert.True(GameManager.Get().PlayerData.NumberOfWins > wins);
        Assert.Equal(UiTypes.BattleSuccess, decked.EntityManager.UiType);
        Assert.Equal(2, player.SuperBar);
    }

    [Fact]
    public void LossInTheEnemyPhaseIsCountedOnceAndEndsThePhase()
    {
        var player = BattleTests.StartBattle(_fixture, PlayerTypes.Brawler);
        var decked = _fixture.Game.Decked;
        var loses = GameManager.Get().PlayerData.NumberOfLoses;
        var round = GameManager.Get().CurrentRound;

        _fixture.Button("End Turn").ButtonAction();
        // Damage equal to the full maximum health is started while the enemy phase runs, so the
        // player dies inside that phase.
        CoroutineHandler.Start(decked.EntityManager.ChangeStat(-player.MaxHealth, EffectTypes.Attack, player));
        _fixture.Play(10, 1);

        Assert.True(player.IsDead);
        Assert.Equal(loses + 1, GameManager.Get().PlayerData.NumberOfLoses);
        // The round must not advance: the loss ends the enemy phase instead of starting the next
        // round.
        Assert.Equal(round, GameManager.Get().CurrentRound);
        Assert.Equal(UiTypes.BattleFailure, decked.EntityManager.UiType);
    }

    [Fact]
    public void EndRunAddsTheRunsStatisticsToTheTotals()
    {
        var playerData = new PlayerData();
        playerData.Stats.CardsPlayed = 4;
        playerData.CurrentRun.RunStarted = true;
        // HealthLost is negative in the run's stats, and the total takes it as it stands, giving
        // -5.
        playerData.CurrentRun.CurrentStats = new Statistics { CardsPlayed = 3, DamageDealt = 7, HealthLost = -5, TotalStationsVisited = 2 };

        playerData.EndRun();

        Assert.False(playerData.CurrentRun.RunStarted);
        // 4 already in the totals plus 3 from the run gives 7.
        Assert.Equal(7, playerData.Stats.CardsPlayed);
        Assert.Equal(7, playerData.Stats.DamageDealt);
        Assert.Equal(-5, playerData.Stats.HealthLost);
        Assert.Equal(2, playerData.Stats.TotalStationsVisited);
    }
}
