/*
 * Checks map generation, station pricing, the map trinket scripts and travel from the map screen.
 * The first two tests build a TileMap on its own after NewRunTests.LoadGame. The others create a
 * run in the shared game, show the map UI and press the newest subway button, choosing its station
 * by the order in which the buttons are made.
 */
using System.Linq;
using Decked.Lib.Components;
using Decked.Lib.Core;
using Decked.Lib.Enums;
using Xunit;

namespace Decked.Tests;

[Collection("Game")]
public class MapTests
{
    private readonly GameFixture _fixture;

    public MapTests(GameFixture fixture)
    {
        _fixture = fixture;
        _fixture.Reset();
    }

    [Fact]
    public void NewMapHasLinesOfUniquelyNamedStationsWithFeatures()
    {
        NewRunTests.LoadGame();
        var map = new TileMap();

        map.Generate();

        var stations = map.GetAllStations();
        // A generated map has seven lines, and each must have at least one station.
        Assert.Equal(7, map.Subways.Count);
        Assert.All(map.Subways, p => Assert.NotEmpty(p.Stations));
        // A distinct-name count equal to the station count means no two stations share a name.
        Assert.Equal(stations.Count, stations.Select(p => p.RealName).Distinct().Count());
        Assert.Contains(stations, p => p.Features.Any());
        Assert.Contains(stations, p => p.Features.Contains(FeatureTypes.Boss));
    }

    [Fact]
    public void StationPricesDependOnLineAndDiscovery()
    {
        NewRunTests.LoadGame();
        var gameManager = GameManager.Get();
        var map = new TileMap();
        map.Generate();
        var run = gameManager.PlayerData.CurrentRun;
        run.Map = map;
        gameManager.SubwayPrice = 10;
        // A line of more than two stations is needed so index 2 is an undiscovered station on the
        // same line.
        var line = map.Subways.First(p => p.Stations.Count > 2);
        var otherLine = map.Subways.First(p => p != line);
        run.CurrentStation = line.Stations[0];
        line.Stations[1].Discovered = true;
        otherLine.Stations[0].Discovered = true;

        gameManager.CalculateCurrentStationPrices();

        Assert.Equal(0, line.Stations[0].Price);
        Assert.Equal(2, line.Stations[1].Price);
        Assert.Equal(5, line.Stations[2].Price);
        Assert.Equal(5, otherLine.Stations[0].Price);
        Assert.Equal(10, otherLine.Stations[1].Price);
    }

    [Fact]
    public void NewMapRunsTheMapTrinketScripts()
    {
        var decked = _fixture.Game.Decked;
        // The price is set to 10 first, so halving it gives a known 5.
        GameManager.Get().SubwayPrice = 10;
        GameManager.Get().CreateNewRun(decked, PlayerTypes.Brawler);

        decked.EntityManager.AddMapUi(true);
        _fixture.RunFrames(2);

        // Brawler's Metro Pass halves the subway price.
        Assert.Equal(5, GameManager.Get().SubwayPrice);
        Assert.Equal(UiTypes.Map, decked.EntityManager.UiType);
    }

    [Fact]
    public void TravelWithTooFewCreditsChangesNothing()
    {
        var decked = _fixture.Game.Decked;
        GameManager.Get().CreateNewRun(decked, PlayerTypes.Punk);
        decked.EntityManager.AddMapUi(true);
        var run = GameManager.Get().PlayerData.CurrentRun;
        // A station of the hidden line has no button, so every station button costs something.
        var hiddenStation = run.Map.Subways.Single(p => p.Invisible).Stations[0];
        // Standing on the hidden line's station makes every shown button a paid trip.
        run.CurrentStation = hiddenStation;
        GameManager.Get().CalculateCurrentStationPrices();
        // One credit is below any of those prices.
        run.Credits = 1;
        _fixture.Button("images/subway").ButtonAction();
        _fixture.RunFrames(2);

        Assert.Equal(1, run.Credits);
        Assert.Same(hiddenStation, run.CurrentStation);
        // The refused trip must not count as a visit.
        Assert.Equal(0, run.CurrentStats.TotalStationsVisited);
        Assert.Equal(UiTypes.TravelDenied, decked.EntityManager.UiType);
    }

    [Fact]
    public void TravelToAMidbossStationFightsTheMidboss()
    {
        var decked = _fixture.Game.Decked;
        GameManager.Get().PlayerData.PreferenceData.FastBattleMode = false;
        GameManager.Get().CreateNewRun(decked, PlayerTypes.Brawler);
        decked.EntityManager.AddMapUi(true);
        var run = GameManager.Get().PlayerData.CurrentRun;
        // The newest station button belongs to the last station of the last visible line.
        var station = run.Map.Subways.Last(p => !p.Invisible).Stations.Last();
        // The features are cleared first, so the station holds only the midboss.
        station.Features.Clear();
        station.Features.Add(FeatureTypes.Midboss);
        // 1000 credits covers the trip whatever its price.
        run.Credits = 1000;

        _fixture.Button("images/subway").ButtonAction();
        _fixture.Play(4, 1.5);

        Assert.Same(station, run.CurrentStation);
        var enemy = Assert.Single(decked.EntityManager.GetEnemies(GameManager.Get().Fighter));
        // The enemy's name is compared without regard to case.
        Assert.Equal("Enforcer", enemy.CharacterName, ignoreCase: true);
    }
}
