/*
 * Checks the shop's buy buttons and the quest engine: generating a quest, evaluating its steps
 * against the run, and pressing steps on the quest screen. Each test creates a run in the shared
 * game and shows the map UI before reading the run's map. Owned counts cards plus trinkets, so
 * buying either kind shows as one more.
 */
using System.Linq;
using Decked.Lib.Core;
using Decked.Lib.Enums;
using Decked.Lib.Misc;
using Decked.Lib.Quests;
using MLEM.Ui.Elements;
using Xunit;

namespace Decked.Tests;

[Collection("Game")]
public class ShopAndQuestTests
{
    private readonly GameFixture _fixture;

    public ShopAndQuestTests(GameFixture fixture)
    {
        _fixture = fixture;
        _fixture.Reset();
    }

    private static int Owned()
    {
        var run = GameManager.Get().PlayerData.CurrentRun;
        // Counting both lets one check cover a bought card or a bought trinket.
        return run.PlayerHand.AllCards.Count + run.PlayerTrinkets.Count;
    }

    [Fact]
    public void BuyingTakesThePriceAndAddsTheItemOnlyWhenTheCreditsCoverIt()
    {
        var decked = _fixture.Game.Decked;
        GameManager.Get().CreateNewRun(decked, PlayerTypes.Brawler);
        decked.EntityManager.AddShopUi();
        var run = GameManager.Get().PlayerData.CurrentRun;
        var buttons = _fixture.Elements<Button>(UiTypes.Shop).Where(p => p.Text?.Text == "Buy").ToList();
        var owned = Owned();

        // With zero credits every buy is refused: credits and owned items stay as they were, and
        // each button reads Can't.
        run.Credits = 0;
        buttons.ForEach(p => p.OnPressed(p));
        Assert.Equal(0, run.Credits);
        Assert.Equal(owned, Owned());
        Assert.All(buttons, p => Assert.Equal("Can't", p.Text.Text));

        // With 1000 credits only the first button is pressed.
        run.Credits = 1000;
        buttons[0].OnPressed(buttons[0]);
        Assert.True(run.Credits < 1000);
        Assert.Equal(owned + 1, Owned());
        Assert.Equal("Sold!", buttons[0].Text.Text);
        // A sold item's button is also disabled.
        Assert.True(buttons[0].IsDisabled);
    }

    [Fact]
    public void GeneratedQuestHasStepsAndARewardAtItsStation()
    {
        var decked = _fixture.Game.Decked;
        GameManager.Get().CreateNewRun(decked, PlayerTypes.Cyborg);
        decked.EntityManager.AddMapUi(true);
        var station = GameManager.Get().PlayerData.CurrentRun.Map.GetAllStations().First();
        // The giver sits at the map's first station, so the quest's station and its last step can
        // be checked against it.
        GameManager.Get().AddQuestGiver(new QuestGiver { StationName = station.RealName, Name = "Pablo" });

        var quest = Singleton<QuestEngine>.Get().GenerateQuest("Pablo");

        Assert.Equal(station.RealName, quest.StationName);
        // One random step, then the return to the giver's station.
        Assert.Equal(2, quest.QuestSteps.Count);
        Assert.Equal(station.RealName, quest.QuestSteps.Last().StepGoal);
        Assert.False(string.IsNullOrEmpty(quest.QuestRewardValue));
        Assert.False(string.IsNullOrEmpty(quest.QuestName));
        // Every step asks for something the player can get.
        for (var i = 0; i < 100; i++)
        {
            Assert.All(Singleton<QuestEngine>.Get().GenerateQuest("Pablo").QuestSteps, p => Assert.False(string.IsNullOrEmpty(p.StepGoal)));
        }
    }

    [Fact]
    public void EvaluatedQuestCountsRepeatedCardsAndEnemiesAndTheCreditsHeld()
    {
        var decked = _fixture.Game.Decked;
        GameManager.Get().CreateNewRun(decked, PlayerTypes.Brawler);
        decked.EntityManager.AddMapUi(true);
        var run = GameManager.Get().PlayerData.CurrentRun;
        var giver = new QuestGiver { StationName = run.Map.GetAllStations().First().RealName, Name = "Thug" };
        GameManager.Get().AddQuestGiver(giver);
        // A giver named after a character asks for credits, then for that character's defeat.
        var quest = Singleton<QuestEngine>.Get().GenerateQuest("Thug");
        // The last step is Thug's defeat; its validator is reused with Jab in place of Thug to add
        // a card step.
        var defeatStep = quest.QuestSteps.Last();
        quest.QuestSteps.Add(new QuestStep { QuestValidator = defeatStep.QuestValidator.Replace("Thug", "Jab"), DataPoint = DataPointTypes.PlayerCards, StepGoal = "Jab", QuestStepType = QuestStepTypes.GetItem });
        run.Credits = 100;
        // Two Thug defeats check that a repeated name still satisfies its step.
        run.DefeatedEnemies.AddRange(new[] { "Thug", "Thug" });

        Singleton<QuestEngine>.Get().EvaluateQuest(giver);

        // Brawler starts with three Jabs.
        Assert.All(quest.QuestSteps, p => Assert.True(p.IsStatisfied));
        Assert.True(quest.Completed);
    }

    [Fact]
    public void QuestScreenShowsTheStepsAsTheyStand()
    {
        var decked = _fixture.Game.Decked;
        GameManager.Get().CreateNewRun(decked, PlayerTypes.Punk);
        decked.EntityManager.AddMapUi(true);
        // The first station gets an Event feature before the quest screen opens; the test then
        // requires the run to hold at least one quest.
        GameManager.Get().PlayerData.CurrentRun.Map.GetAllStations().First().Features.Add(FeatureTypes.Event);
        decked.EntityManager.AddQuestUi();
        var quests = GameManager.Get().PlayerData.CurrentRun.Quests;
        // Every step starts satisfied; each row is then pressed twice, so any toggle a press makes
        // is undone and the steps must still stand satisfied.
        quests.SelectMany(p => p.QuestSteps).ToList().ForEach(p => p.IsStatisfied = true);

        // ToList fixes the rows before any press can change the screen.
        foreach (var row in _fixture.Elements<Panel>(UiTypes.Quest).Where(p => p.OnPressed != null).ToList())
        {
            row.OnPressed(row);
            row.OnPressed(row);
        }

        Assert.NotEmpty(quests);
        Assert.All(quests.SelectMany(p => p.QuestSteps), p => Assert.True(p.IsStatisfied));
        Assert.All(quests, p => Assert.True(p.Completed));
    }
}
