/*
 * Holds everything written to save.json: unlocked and known player types, card lists, lifetime
 * counters and statistics, level, the current run and audio preferences. The constructor supplies
 * a fresh profile's defaults, which deserialization keeps wherever the saved JSON has nulls.
 * EndRun closes the current run by adding its per-run statistics to the lifetime totals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Decked.Lib.Enums;
using Decked.Lib.GameObjects;
using Decked.Lib.Misc;

namespace Decked.Lib.Core;

public class PlayerData
{

    public HashSet<PlayerTypes> UnlockedPlayerTypes { get; set; }
    public HashSet<PlayerTypes> AllPlayerTypes { get; set; }

    public List<CardDetail> UnlockedCards { get; set; }
    public List<CardDetail> AvailableCards { get; set; }

    public int NumberOfRuns { get; set; }
    public int NumberOfLoses { get; set; }
    public int NumberOfWins { get; set; }

    public int CurrentGameLevel { get; set; }
    public int CurrentGameLevelExp { get; set; }
    public Statistics Stats { get; set; }
    public RunData CurrentRun { get; set; }

    public PreferenceData PreferenceData { get; set; }
    
    public PlayerData()
    {
        UnlockedPlayerTypes = new HashSet<PlayerTypes>
        {
            // starting player types to unlock.
            PlayerTypes.Brawler,
            PlayerTypes.Punk,
            PlayerTypes.Cyborg
        };
        // Built from every value of the enum, so a member added to PlayerTypes appears in a fresh
        // profile with no list to update.
        AllPlayerTypes =
            Enum.GetValues(typeof(PlayerTypes)).Cast<PlayerTypes>().ToList().ToHashSet();

        UnlockedCards = new List<CardDetail>();
        AvailableCards = new List<CardDetail>();
        CurrentGameLevel = 1;
        Stats = new Statistics();
        CurrentRun = new RunData();
        // Volumes are on a 0–100 scale that GameManager and SoundManager divide by 100.
        PreferenceData = new PreferenceData
        {
            BackgroundMusicVolume = 100f,
            SoundVolume = 100f,
            IzumiMode = false,
            FastBattleMode = false
        };
    }

    /// <summary>
    /// Adds each per-run statistic into Stats but neither clears CurrentStats nor saves, so call it
    /// once per run and save afterwards to keep the totals.
    /// </summary>
    internal void EndRun()
    {
        // save stats from run
        CurrentRun.RunStarted = false;
        Stats.BlockLost += CurrentRun.CurrentStats.BlockLost;
        Stats.BlockAccrued += CurrentRun.CurrentStats.BlockAccrued;
        Stats.DodgeAccrued += CurrentRun.CurrentStats.DodgeAccrued;
        Stats.DodgeLost += CurrentRun.CurrentStats.DodgeLost;
        Stats.Battles += CurrentRun.CurrentStats.Battles;
        Stats.ConsumablesUsed += CurrentRun.CurrentStats.ConsumablesUsed;
        Stats.CardsPlayed += CurrentRun.CurrentStats.CardsPlayed;
        Stats.DamageDealt += CurrentRun.CurrentStats.DamageDealt;
        Stats.FightersDefeated += CurrentRun.CurrentStats.FightersDefeated;
        Stats.HealthHealed += CurrentRun.CurrentStats.HealthHealed;
        Stats.HealthLost += CurrentRun.CurrentStats.HealthLost;
        Stats.TotalStationsVisited += CurrentRun.CurrentStats.TotalStationsVisited;

    }
}
