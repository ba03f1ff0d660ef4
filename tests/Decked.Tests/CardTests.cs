/*
 * Checks the deck, hand and graveyard moves, the enemy's card cycle, cost colours, and card
 * targeting and equality, all without a game window. Each test loads the data through
 * NewRunTests.LoadGame and builds its own Hand or Fighter, so no shared fixture or Reset is
 * needed.
 */
using System.Linq;
using Decked.Lib.Components;
using Decked.Lib.Core;
using Decked.Lib.Enums;
using Decked.Lib.GameObjects;
using Microsoft.Xna.Framework;
using Xunit;

namespace Decked.Tests;

public class CardTests
{
    [Fact]
    public void HandDealsPlaysAndRefillsFromTheGraveyard()
    {
        NewRunTests.LoadGame();
        var hand = new Hand();
        hand.AllCards.AddRange(new[] { "Jab", "Guard", "Sidestep", "Haymaker" }.Select(BattleTests.Card));

        hand.ShuffleDeck();
        // Four cards dealt into a hand of three leave one in the deck.
        hand.ResetHand(3);

        Assert.Equal(3, hand.CardsInHand.Count);
        Assert.Single(hand.CardsInDeck);
        var played = hand.CardsInHand[0];
        hand.PlayCard(played);
        Assert.Equal(2, hand.CardsInHand.Count);
        Assert.Equal(new[] { played }, hand.Graveyard);
        // The deck is emptied first, so the refill can be seen to move only the graveyard's one
        // card.
        hand.CardsInDeck.Pop();
        hand.FillDeckFromGraveyard();
        Assert.Equal(new[] { played }, hand.CardsInDeck);
        Assert.Empty(hand.Graveyard);
    }

    [Fact]
    public void EnemyKeepsItsCardUntilItIsPlayedThenCyclesThroughItsDeck()
    {
        NewRunTests.LoadGame();
        var hand = new Hand();
        foreach (var card in new[] { "Jab", "Guard" }.Select(BattleTests.Card))
        {
            hand.CardsInDeck.Push(card);
        }

        var first = hand.GetNextEnemyCard();
        // Asking twice without playing returns the same card.
        Assert.Equal(first, hand.GetNextEnemyCard());
        hand.PlayCard(first);
        var second = hand.GetNextEnemyCard();
        Assert.NotEqual(first, second);
        hand.PlayCard(second);
        // Once both cards are played the deck refills from the graveyard, so the next card is one
        // of the two and the graveyard is empty again.
        Assert.Contains(hand.GetNextEnemyCard(), new[] { first, second });
        Assert.Empty(hand.Graveyard);
    }

    [Fact]
    public void CardIsPlayableWhenItsStaminaFitsAndASuperNeedsTheSuperBar()
    {
        NewRunTests.LoadGame();
        var fighter = new Fighter(new Lib.Core.Decked(null), 1, true) { CurrentStamina = 1 };
        // The cost colours are checked against this fighter's stamina and super bar, so it is made
        // GameManager's Fighter.
        GameManager.Get().Fighter = fighter;
        var jab = BattleTests.Card("Jab");
        var haymaker = BattleTests.Card("Haymaker");
        var super = BattleTests.Card("Dragon Fist");
        fighter.CurrentStamina = 2;

        jab.UpdateCostIconColor();
        super.UpdateCostIconColor();
        Assert.Equal(Color.SpringGreen, jab.CostIconColor);
        // With an empty super bar the super shows red, even though stamina is 2.
        Assert.Equal(Color.Red, super.CostIconColor);
        fighter.SuperBar = 1;
        super.UpdateCostIconColor();
        Assert.Equal(Color.SpringGreen, super.CostIconColor);
        fighter.CurrentStamina = 1;
        // A stamina of 1 is below Haymaker's cost, so its icon turns red.
        haymaker.UpdateCostIconColor();
        Assert.Equal(Color.Red, haymaker.CostIconColor);
    }

    [Fact]
    public void CardTargetsAttacksAndCopies()
    {
        NewRunTests.LoadGame();
        var jab = BattleTests.Card("Jab");
        var guard = BattleTests.Card("Guard");

        Assert.True(jab.Targets(TargetTypes.Enemy));
        Assert.False(jab.Targets(TargetTypes.Self));
        Assert.True(guard.Targets(TargetTypes.Self));
        Assert.True(jab.IsAttack());
        Assert.False(guard.IsAttack());
        var copy = jab.Clone();
        copy.CardActions[0].Value += 5;
        // Raising the clone's action value leaves the original at 3, so the clone has its own
        // actions.
        Assert.Equal(3, jab.CardActionsValue);
        Assert.Equal(jab, copy);
        // Equality and hashing ignore the changed value: the original, a fresh lookup and the
        // clone collapse into one set entry.
        Assert.Single(new[] { jab, BattleTests.Card("Jab"), copy }.ToHashSet());
    }
}
