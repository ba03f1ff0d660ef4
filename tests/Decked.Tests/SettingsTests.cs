/*
 * Checks that settings, a saved run and a cleared save survive writing and reading the save file,
 * that music follows the saved volume, and that settings opened in battle close cleanly. The tests
 * press MLEM elements by calling their OnPressed handlers, which they find through
 * GameFixture.Elements in the newest screen of a type. They then reload with
 * GameManager.LoadPlayerData or Decked.LoadGame to read back what was written.
 */
using System.IO;
using Coroutine;
using System.Linq;
using System.Reflection;
using Decked.Lib.Core;
using Decked.Lib.Core.UserInterface;
using Decked.Lib.Enums;
using Microsoft.Xna.Framework.Audio;
using MLEM.Ui.Elements;
using Newtonsoft.Json;
using Xunit;

namespace Decked.Tests;

[Collection("Game")]
public class SettingsTests
{
    private readonly GameFixture _fixture;

    public SettingsTests(GameFixture fixture)
    {
        _fixture = fixture;
        _fixture.Reset();
    }

    private static void Press(Element element)
    {
        // Calls the element's press handler directly, bypassing the mouse and the UI system.
        element.OnPressed(element);
    }

    [Fact]
    public void SettingsChangedOnTheSettingsScreenSurviveSavingAndLoading()
    {
        var decked = _fixture.Game.Decked;
        var preferences = GameManager.Get().PlayerData.PreferenceData;
        // The current values are kept so the test works whatever state the save was in; the checks
        // expect each toggle to flip.
        var izumi = preferences.IzumiMode;
        var fast = preferences.FastBattleMode;
        preferences.SoundVolume = 50;
        decked.EntityManager.AddSettingsUi();
        var checkboxes = _fixture.Elements<Checkbox>(UiTypes.Settings);
        var buttons = _fixture.Elements<Button>(UiTypes.Settings);

        checkboxes.ForEach(Press);
        // From a volume of 50, pressing the first ">" button must give 60 after the reload.
        Press(buttons.First(p => p.Text?.Text == ">"));
        Press(buttons.OfType<DeckedButton>().Single());
        // Reloading replaces PlayerData, so preferences must be read again below.
        GameManager.Get().LoadPlayerData();

        preferences = GameManager.Get().PlayerData.PreferenceData;
        Assert.Equal(!izumi, preferences.IzumiMode);
        Assert.Equal(!fast, preferences.FastBattleMode);
        Assert.Equal(60, preferences.SoundVolume);
    }

    [Fact]
    public void SavedRunComesBackWithItsMapAndDeck()
    {
        var decked = _fixture.Game.Decked;
        GameManager.Get().CreateNewRun(decked, PlayerTypes.Brawler);
        decked.EntityManager.AddMapUi(true);
        var run = GameManager.Get().PlayerData.CurrentRun;
        var stations = run.Map.GetAllStations().Select(p => p.RealName).ToList();
        var deck = run.PlayerHand.AllCards.ToList();

        decked.SaveGame();
        decked.LoadGame();

        run = GameManager.Get().PlayerData.CurrentRun;
        Assert.True(run.RunStarted);
        Assert.Equal(stations, run.Map.GetAllStations().Select(p => p.RealName));
        // After loading, the tile array's first dimension must still match the map width.
        Assert.Equal(run.Map.Width, run.Map.Tiles.GetLength(0));
        Assert.Equal(deck, run.PlayerHand.AllCards);
        // Card colour is checked on its own, apart from card equality.
        Assert.Equal(deck[0].CardColor, run.PlayerHand.AllCards[0].CardColor);
    }

    [Fact]
    public void ClearingUserDataWritesAFreshSave()
    {
        var decked = _fixture.Game.Decked;
        GameManager.Get().CreateNewRun(decked, PlayerTypes.Punk);
        GameManager.Get().PlayerData.NumberOfWins = 3;
        GameManager.SavePlayerData();
        // The title is started and its coroutines ticked so the settings open over the title
        // screen, the case the final check covers.
        decked.EntityManager.StartTitle();
        CoroutineHandler.Tick(2);
        CoroutineHandler.Tick(2);
        decked.EntityManager.AddSettingsUi();

        Press(_fixture.Elements<Button>(UiTypes.Settings).Single(p => p.Text?.Text == "Clear UserData."));
        // Clearing takes two presses: the second finds the confirmation button by the text it
        // shows after the first.
        Press(_fixture.Elements<Button>(UiTypes.Settings).Single(p => p.Text?.Text == "Really clear UserData?"));

        // On Linux, .NET takes LocalApplicationData from XDG_DATA_HOME, which the fixture set, so
        // this reads the tests' own save.
        var path = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "decked", "save.json");
        var saved = JsonConvert.DeserializeObject<PlayerData>(File.ReadAllText(path));
        Assert.Equal(0, saved.NumberOfWins);
        Assert.False(saved.CurrentRun.RunStarted);
        // A fresh save has three player types unlocked.
        Assert.Equal(3, saved.UnlockedPlayerTypes.Count);
        // The title comes back once, even when the settings were opened over it.
        _fixture.Play(3, 2);

        Assert.Single(decked.World.EntityManager.ActiveEntities, p => p.GetComponent<Ui>()?.UiType == UiTypes.Title);
    }

    [Fact]
    public void MusicPlaysAtTheSavedVolume()
    {
        GameManager.Get().PlayerData.PreferenceData.BackgroundMusicVolume = 50;

        BattleTests.StartBattle(_fixture, PlayerTypes.Punk);

        var music = (SoundEffectInstance)typeof(SoundManager).GetField("_musicInstance", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_fixture.Game.Decked.SoundManager);
        // A saved volume of 50 plays as 0.5 on the sound instance.
        Assert.Equal(0.5f, music.Volume);
    }

    [Fact]
    public void SettingsOpenedInBattleCloseWithRemoveSettingsUi()
    {
        BattleTests.StartBattle(_fixture, PlayerTypes.Cyborg);
        // The gear button opens the settings over the battle.
        _fixture.Button("gui/big-gear").ButtonAction();

        _fixture.Game.Decked.EntityManager.RemoveSettingsUi();
        _fixture.RunFrames(1);

        Assert.DoesNotContain(_fixture.Game.Decked.World.EntityManager.ActiveEntities, p => p.GetComponent<Ui>()?.UiType == UiTypes.Settings);
        // After closing, the battle screen must still be the current UI.
        Assert.Equal(UiTypes.Battle, _fixture.Game.Decked.EntityManager.UiType);
    }
}
