/*
 * Loads the game data without a window and checks what a new run deals. LoadGame is also used by
 * CardTests and MapTests: it points the save folder at the tests' folder, gives the ContentManager
 * a graphics service with no device, loads Data and the player data into GameManager, and returns
 * a Decked built with no game.
 */
using System;
using System.Linq;
using Decked.Lib.Core;
using Decked.Lib.Core.CardplayedHandler;
using Decked.Lib.Enums;
using Decked.Lib.GameObjects;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

// The game keeps its state in singletons, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Decked.Tests;

public class NewRunTests
{
    /// <summary>
    /// Loads the built game data through a ContentManager, as Decked.InitData does, with the save
    /// file in the tests' folder, and returns a Decked without a window.
    /// </summary>
    internal static Lib.Core.Decked LoadGame()
    {
        GameFixture.UseTestSaveFolder();
        var services = new Microsoft.Xna.Framework.GameServiceContainer();
        // The ContentManager finds its graphics service among these services; NoGraphicsDevice
        // provides one whose device is null.
        services.AddService(typeof(IGraphicsDeviceService), new NoGraphicsDevice());
        var content = new ContentManager(services, "Content");
        var decked = new Lib.Core.Decked(null);
        decked.CardPlayedManager = new CardPlayedManager(decked);
        // Data is set on the GameManager singleton, so every later lookup by title reads this
        // loaded data.
        GameManager.Get().Data = content.Load<Data>("Data");
        GameManager.Get().LoadPlayerData();
        return decked;
    }

    [Fact]
    public void NewRunDealsTheStartingCardsAndTrinkets()
    {
        var decked = LoadGame();
        var brawler = GameManager.Get().Data.Characters.Single(p => p.Name == "Brawler");

        GameManager.Get().CreateNewRun(decked, PlayerTypes.Brawler);

        var run = GameManager.Get().PlayerData.CurrentRun;
        // Titles are sorted on both sides, so the check ignores the order the cards were dealt.
        var startingTitles = brawler.CharacterCards.Where(p => p.IsStartingCard).Select(p => p.Card.Title).OrderBy(p => p);
        Assert.Equal(startingTitles, run.PlayerHand.CardsInHand.Select(p => p.Title).OrderBy(p => p));
        Assert.Equal(brawler.CharacterTrinkets.Select(p => p.Trinket.Name), run.PlayerTrinkets.Select(p => p.Name));
        // A new run starts with 50 credits.
        Assert.Equal(50, run.Credits);
        Assert.Equal(brawler.MaximumHealth, run.PlayerHealth);
        // The run and the fighter both start at the character's maximum health.
        Assert.Equal(brawler.MaximumHealth, GameManager.Get().Fighter.CurrentHealth);
    }

    /// <summary>
    /// Its events have empty add and remove accessors, so any handler attached is dropped.
    /// </summary>
    private class NoGraphicsDevice : IGraphicsDeviceService
    {
        public GraphicsDevice GraphicsDevice => null;
        public event EventHandler<EventArgs> DeviceCreated { add { } remove { } }
        public event EventHandler<EventArgs> DeviceDisposing { add { } remove { } }
        public event EventHandler<EventArgs> DeviceReset { add { } remove { } }
        public event EventHandler<EventArgs> DeviceResetting { add { } remove { } }
    }
}
