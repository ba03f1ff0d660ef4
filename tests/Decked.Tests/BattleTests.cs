/*
 * Plays battle turns in the shared game window and checks dealing, damage, block and dodge,
 * stances, dropping a card and the enemy phase. StartBattle is the entry point for every test here
 * and for other test classes: it creates a run, starts a battle and ticks the coroutines until the
 * hand is dealt. Card looks a card up by title in the loaded data.
 */
using System.Linq;
using System.Reflection;
using Decked.Lib.Components;
using Decked.Lib.Core;
using Decked.Lib.Enums;
using Decked.Lib.GameObjects;
using Decked.Lib.Systems;
using Microsoft.Xna.Framework;
using Xunit;

namespace Decked.Tests;

[Collection("Game")]
public class BattleTests
{
    private readonly GameFixture _fixture;

    public BattleTests(GameFixture fixture)
    {
        _fixture = fixture;
        _fixture.Reset();
    }

    internal static CardDetail Card(string title)
    {
        // Single throws if no card, or more than one, has that title.
        return GameManager.Get().Data.Cards.Single(p => p.Title == title).GetCardDetail();
    }

    /// <summary>
    /// Starts a run and a grunt battle as a Grunt station does, and lets the versus screen pass
    /// and the hand be dealt.
    /// </summary>
    internal static Fighter StartBattle(GameFixture fixture, PlayerTypes playerType)
    {
        var decked = fixture.Game.Decked;
        // Fast battle mode is switched off so every battle starts from the same setting, whatever
        // an earlier test saved.
        GameManager.Get().PlayerData.PreferenceData.FastBattleMode = false;
        GameManager.Get().CreateNewRun(decked, playerType);
        decked.EntityManager.StartBattle();
        // Six ticks of 1.5 seconds, each followed by one frame, give the versus screen and the
        // deal time to pass.
        fixture.Play(6, 1.5);

        Assert.True(GameManager.Get().PlayerData.CurrentRun.IsInBattle);
        return GameManager.Get().Fighter;
    }

    [Fact]
    public void BattleDealsFiveCardsAndAnAttackHitsTheEnemy()
    {
        var player = StartBattle(_fixture, PlayerTypes.Punk);
        var enemy = _fixture.Game.Decked.EntityManager.GetEnemies(player).First();
        var jab = Card("Jab");

        // A super with an empty super bar is refused and costs nothing.
        player.TakeTurn(enemy, Card("Dragon Fist"));
        player.TakeTurn(enemy, jab);
        _fixture.Play(1, 1);

        // This counts live card entities in the world, not the entries of the hand list.
        Assert.Equal(5, _fixture.Game.Decked.World.EntityManager.ActiveEntities.Count(p => p.HasComponent<CardDetail>()));
        // Jab's action value is 3, so the enemy loses exactly 3 health from its maximum.
        Assert.Equal(enemy.MaxHealth - 3, enemy.CurrentHealth);
        // Only Jab's cost is spent, which shows the refused super took no stamina.
        Assert.Equal(player.MaxStamina - jab.StaminaCost, player.CurrentStamina);
        Assert.Contains(jab, player.Hand.Graveyard);
        // Punk's Lucky Coin runs its "card" script on every played card.
        Assert.Equal(1, player.SuperBar);
    }

    [Fact]
    public void BlockAndDodgeCardsRaiseThePlayersValuesAndADodgeTakesTheHit()
    {
        var player = StartBattle(_fixture, PlayerTypes.Punk);

        player.TakeTurn(player, Card("Guard"));
        player.TakeTurn(player, Card("Sidestep"));
        _fixture.Play(1, 1);

        Assert.Equal(4, player.Block);
        Assert.Equal(1, player.Dodge);
        // The 6-damage hit is taken by the dodge: it uses up the one dodge point and leaves the
        // block of 4 untouched, as the later check of 1 block shows.
        player.ChangeHealth(-6);
        Assert.Equal(0, player.Dodge);
        Assert.True(player.CurrentHealth > player.MaxHealth - 6);
        var health = player.CurrentHealth;
        // With the dodge gone, block alone absorbs a 3-damage hit: 4 - 3 leaves 1, and health
        // stays where it was.
        player.ChangeHealth(-3);
        Assert.Equal(health, player.CurrentHealth);
        Assert.Equal(1, player.Block);
    }

    [Fact]
    public void StanceCardRunsItsScriptAndLeavingTheStanceEndsIt()
    {
        var player = StartBattle(_fixture, PlayerTypes.Brawler);
        var stance = Card("Tiger Stance");

        player.TakeTurn(player, stance);
        _fixture.Play(1, 1);

        Assert.Equal(stance, player.CurrentStance);
        Assert.Single(player.CurrentEffects, p => p.Name == "Tiger Stance" && p.EffectType == EffectTypes.Strength);
        // Pressing the played stance's button leaves the stance; the button is found by its image
        // name, which holds the title with underscores for spaces.
        _fixture.Button("card_Tiger_Stance_playable").ButtonAction();
        Assert.Null(player.CurrentStance);
        Assert.DoesNotContain(player.CurrentEffects, p => p.Name == "Tiger Stance");
        // Leaving the stance puts the card back on top of the draw pile.
        Assert.Equal(stance, player.Hand.CardsInDeck.Peek());
    }

    [Fact]
    public void CardForSelfAndAllyDroppedOnThePlayerIsPlayedOnce()
    {
        var player = StartBattle(_fixture, PlayerTypes.Cyborg);
        var decked = _fixture.Game.Decked;
        var card = Card("Guard");
        // The extra Ally-targeted block action makes the card target both self and ally, the case
        // where a drop on the player could play it twice.
        card.CardActions.Add(new CardAction { ActivationType = ActivationTypes.Immediate, CardEffectType = EffectTypes.Block, Target = TargetTypes.Ally, Value = 1 });
        player.Hand.CardsInDeck.Push(card);
        // The card is pushed onto the draw pile, then dealt into the UI, so it gets an entity of
        // its own.
        decked.EntityManager.AddCardsToUi(1);
        _fixture.Play(2, 0.5);
        // ReferenceEquals picks this exact card, because cards with the same title compare equal,
        // as CardTests shows.
        var entity = decked.World.EntityManager.ActiveEntities.Single(p => ReferenceEquals(p.GetComponent<CardDetail>(), card));
        // The offset of (50, 50) from the player's position puts the card over the player.
        entity.GetComponent<SpatialDetails>().SetPosition(player.Position + new Vector2(50, 50));
        var dragCardSystem = new DragCardSystem(decked);
        // Setting the private drag field by reflection makes the system treat this entity as held,
        // without simulating a mouse press.
        typeof(DragCardSystem).GetField("_dragEntityId", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dragCardSystem, entity.Id);

        // The mouse button is up, so the held card is dropped where it lies, on the player.
        dragCardSystem.ProcessSystem();

        // Stamina falls by the cost once; a double play would take it twice.
        Assert.Equal(player.MaxStamina - card.StaminaCost, player.CurrentStamina);
    }

    [Fact]
    public void EndTurnRunsTheEnemyPhaseAndStartsTheNextRound()
    {
        var player = StartBattle(_fixture, PlayerTypes.Cyborg);
        var decked = _fixture.Game.Decked;
        // With no stamina left, End Turn hands the turn straight to the enemies.
        player.CurrentStamina = 0;

        _fixture.Button("End Turn").ButtonAction();
        _fixture.Play(10, 1);

        // Each enemy must have played exactly one card during its phase.
        Assert.All(decked.EntityManager.GetEnemies(player), p => Assert.Single(p.Hand.Graveyard));
        // Stamina back at its maximum shows the next round began.
        Assert.Equal(player.MaxStamina, player.CurrentStamina);
        // The expected eight counts every live entity with a CardDetail, not only the cards in the
        // player's hand.
        Assert.Equal(8, decked.World.EntityManager.ActiveEntities.Count(p => p.HasComponent<CardDetail>()));
        Assert.Equal(UiTypes.Battle, decked.EntityManager.UiType);
    }
}
