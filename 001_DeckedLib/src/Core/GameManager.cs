/*
 * Holds the single shared game state: the persisted PlayerData with its current run, the card and
 * character Data, the player's Fighter and per-battle counters, all reached through Get().
 * LoadPlayerData must run first, since it sets the hand limits and reads or creates PlayerData.
 * CreateNewRun then needs Data filled to build the starting hand, trinkets and fighter. Of the
 * battle and result methods, only the win and loss paths write save.json at once. The shop and
 * reward helpers draw random entries from Data, and the station price pass rewrites each station's
 * Price from SubwayPrice.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Decked.Lib.Components;
using Decked.Lib.Enums;
using Decked.Lib.GameObjects;
using Decked.Lib.Misc;
using Decked.Lib.Quests;
using Newtonsoft.Json;

namespace Decked.Lib.Core;

public sealed class GameManager : Singleton<GameManager>
{
    private static readonly string dataDirectory = Path.Combine(
        System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData, System.Environment.SpecialFolderOption.Create), "decked");
    private static readonly string dataPath = Path.Combine(dataDirectory, "save.json");
    private static readonly int _baseSubwayTravelPrice = 10;

    public PlayerData PlayerData;

    public int Seed = 1;

    public int SubwayPrice = _baseSubwayTravelPrice;

    public Fighter Fighter;

    public int MaximumCardsInHand { get; set; }

    public int CardsToGiveAtStartOfRound { get; set; }

    public Data Data { get; set; }

    public int CurrentRound { get; set; }

    public BattleRankTypes CurrentBattleRank => GetBattleRank();

    public string Credits { get; internal set; }

    public int MaxCardAmount { get; set; }

    /// <summary>
    /// Maps the round count to a rank: rounds below 3 give S, 3–4 give A, 5–6 give B, 7–9 give C
    /// and 10 or more give D, so round 6 yields B. CurrentRound is 0 after loading and 1 once
    /// StartBattle runs, and both give S.
    /// </summary>
    private BattleRankTypes GetBattleRank()
    {
        var round = CurrentRound;

        if (round < 3) return BattleRankTypes.S;

        if (round is >= 3 and < 5)
            return BattleRankTypes.A;

        if (round is >= 5 and < 7)
            return BattleRankTypes.B;

        if (round is >= 7 and < 10)
            return BattleRankTypes.C;

        return BattleRankTypes.D;
    }
    
    /// <summary>
    /// Overwrites save.json with the whole serialized PlayerData, current run included; nothing is
    /// merged with the old file.
    /// </summary>
    public static void SavePlayerData()
    {
        if(!Directory.Exists(dataDirectory))
            Directory.CreateDirectory(dataDirectory);
       
        var json = JsonConvert.SerializeObject(Get().PlayerData);
        File.WriteAllText(dataPath, json);
    }

    /// <summary>
    /// Replaces CurrentRun, so a run in progress is dropped without EndRun adding its stats to the
    /// totals. Data.Characters must hold exactly one entry whose Name matches the enum name, or
    /// Single throws.
    /// </summary>
    public void CreateNewRun(IDecked decked, PlayerTypes playerType,int entityId=0)
    {
        PlayerData.CurrentRun = new RunData();
        PlayerData.CurrentRun.PlayerType = playerType;
     
        
        Fighter = new Fighter(decked, entityId, true);
        var currentHand = new Hand();
        currentHand.AllCards.AddRange(Data.Characters.Single(p => p.Name.Equals(playerType.ToString()))
            .CharacterCards
            .Where(p => p.IsStartingCard)
            .Select(p => p.Card.GetCardDetail() ));

        PlayerData.CurrentRun.PlayerTrinkets = Data.Characters
            .Single(p => p.Name.Equals(playerType.ToString())).CharacterTrinkets.Select(p => p.Trinket).ToList();

        PlayerData.CurrentRun.PlayerHand = currentHand;
       
       
        Fighter.CharacterName =playerType.ToString().ToLower();
   
        // SetStats must come before the next line, which copies MaxHealth into both the fighter's
        // current health and the saved run health.
        Fighter.SetStats();

        PlayerData.CurrentRun.PlayerHealth = Fighter.CurrentHealth = Fighter.MaxHealth;
        PlayerData.CurrentRun.Credits = 50;
        PlayerData.CurrentRun.RunStarted = true;
    }

    /// <summary>
    /// Resets the hand limits and the round on every load, then reads save.json if it exists or
    /// else starts a fresh PlayerData. JSON nulls are skipped, so properties set by the constructor
    /// keep their defaults.
    /// </summary>
    public void LoadPlayerData()
    {
        var gm = Get();
        gm.MaximumCardsInHand = 12;
        gm.CardsToGiveAtStartOfRound = 3;
        gm.MaxCardAmount = 5;
        
        gm.CurrentRound = 0;
            
        if (File.Exists(dataPath))
        {
            var text = File.ReadAllText(dataPath);
            var jsonSerializerSettings = new JsonSerializerSettings{ NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Populate };
            gm.PlayerData = JsonConvert.DeserializeObject<PlayerData>(text, jsonSerializerSettings);
            // Saved volumes are on a 0–100 scale and the MonoGame players take 0–1, so 75 becomes
            // 0.75.
            Microsoft.Xna.Framework.Media.MediaPlayer.Volume = gm.PlayerData.PreferenceData.BackgroundMusicVolume / 100f;

            Microsoft.Xna.Framework.Audio.SoundEffect.MasterVolume = gm.PlayerData.PreferenceData.SoundVolume / 100f;
        }
        else
        {
            gm.PlayerData = new PlayerData();
        }
    }

    public void AddQuestGiver(QuestGiver questGiver)
    {
        if (PlayerData.CurrentRun.QuestGivers == null)
            PlayerData.CurrentRun.QuestGivers = new HashSet<QuestGiver>();
        PlayerData.CurrentRun.QuestGivers.Add(questGiver);
    }

    /// <summary>
    /// Counts a run without saving, resets the fighter when one exists and starts at round 1, which
    /// ranks S.
    /// </summary>
    internal static void StartBattle(IDecked decked)
    {
        IncrementRunCount();
        Get().Fighter?.ResetPlayerForBattle();
       
        Get().CurrentRound = 1;
       
    }
    
    public static void IncrementRunCount()
    {
        Get().PlayerData.NumberOfRuns++;
    }
    
    /// <summary>
    /// Wins and losses save at once, and the run count from StartBattle goes out with that save
    /// because the whole PlayerData is written.
    /// </summary>
    public static void IncrementWinCount()
    {
        Get().PlayerData.NumberOfWins++;
        SavePlayerData();
    }
    
    public static void IncrementLoseCount()
    {
        Get().PlayerData.NumberOfLoses++;
        SavePlayerData();
    }

    public CardDetail GetCard()
    {
        var rand = Utility.GetRandom(Data.Cards.Count());
        return Data.Cards[rand].GetCardDetail();
    }
    
    public Trinket GetTrinket()
    {
        var rand = Utility.GetRandom(Data.Trinkets.Count());
        return Data.Trinkets[rand];
    }
    
    public CardDetail GetPermanentCard()
    {
        var cards = Data.Cards.Where(p=>p.HandType == HandTypes.Permanant).ToList();
        var rand = Utility.GetRandom(cards.Count());
        return cards[rand].GetCardDetail();
    }

    /// <summary>
    /// Fills ten card slots and ten trinket slots, each from a separate random draw, so nothing
    /// here keeps the picks distinct.
    /// </summary>
    internal ShopChoices GetShopChoices()
    {
        var cardChoices = new List<CardDetail>();
        var trinketChoices = new List<Trinket>();

        for (var i = 0; i < 10; i++)
        {
            cardChoices.Add(GetCard());
        }

        for (int i = 0; i < 10; i++)
        {
            trinketChoices.Add(GetTrinket());
        }
        return new ShopChoices
        {
            CardsForSale = cardChoices,
            TrinketsForSale = trinketChoices
        };
    }
    
    public QuestGiver GetQuestGiverByName(string name)
    {

        // Yields null when there is no current run, no quest giver set or no name match; the !
        // only silences the nullable warning.
        return PlayerData.CurrentRun?.QuestGivers?.FirstOrDefault(x => x.Name == name)!;

    }

    /// <summary>
    /// With SubwayPrice 10 and integer division, the current station costs 0. A discovered station
    /// on the same line costs 2 and an undiscovered one 5; on another line, discovered costs 5 and
    /// undiscovered 10. Stations are matched by RealName and lines by SubwayLineColor.
    /// </summary>
    public void CalculateCurrentStationPrices()
    {
        var currentStation = Get().PlayerData.CurrentRun.CurrentStation;
        var allStations = Get().PlayerData.CurrentRun.Map.GetAllStations();
        
        if(currentStation == null)
            return;
        
        foreach (var station in allStations)
        {
            if (station.RealName.Equals(currentStation.RealName))
            {
                station.Price = 0;
            }
            else
            {
                if (station.SubwayLineColor.Equals(currentStation.SubwayLineColor))
                {
                    if (station.Discovered)
                    {
                        station.Price = (SubwayPrice / 4);
                    }
                    else
                    {
                        station.Price = (SubwayPrice / 2);
                    }
                   
                }
                else
                {
                    if (station.Discovered)
                    {

                        station.Price = (SubwayPrice / 2);
                    }
                    else
                    {
                        station.Price = (SubwayPrice);
                    }
                }
                
            }
            
        }
    }
}
