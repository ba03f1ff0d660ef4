/*
 * Holds one run's state: progress, map position, battle flags, player stats, hand, trinkets,
 * quests and statistics. The constructor creates empty collections and a fresh Statistics, so
 * callers can add to them without null checks. PlayerLevel starts at 1 and the other numbers at
 * zero. Reward credits build up in CurrentCreditReward until GiveCreditRewards moves them into
 * Credits.
 */
using Decked.Lib.Components;
using System;
using System.Collections.Generic;
using System.Linq;
using Decked.Lib.Enums;
using Decked.Lib.Quests;

namespace Decked.Lib.GameObjects
{
    public class RunData
    {
        public RunData()
        {
            CurrentStats = new Statistics();
            VisitedStations = new HashSet<string>();
            DefeatedEnemies = new List<string>();
            PlayerTrinkets = new List<Trinket>();
            Quests = new List<Quest>();
            QuestGivers = new HashSet<QuestGiver>();
        }

        public int DifficultyLevel { get; set; }
        public int PlayerLevel { get; set; } = 1;
        public int CurrentXp { get; set; }
        public int Credits { get; set; }
        public Station CurrentStation { get; set; }
        public HashSet<string> VisitedStations { get; set; }
        public TileMap Map { get; set; }
        public List<string> DefeatedEnemies { get; set; }
        public bool IsInBattle { get; set; }
        public PlayerTypes PlayerType { get; set; }
        public List<Quest> Quests { get; set; }
        public HashSet<QuestGiver> QuestGivers { get; set; }
        public Hand PlayerHand { get; set; }
        public int PlayerHealth { get; set; }
        public int PreFightPlayerHealth { get; set; }
        public int PlayerStrength { get; set; }
        public int CurrentCreditReward { get; set; }
        public List<Trinket> PlayerTrinkets { get; set; }
        public bool RunStarted { get; set; }
        public Statistics CurrentStats { get; set; }

        internal int GetCurrentCreditReward()
        {
            return CurrentCreditReward;
        }

        internal void GiveCreditRewards()
        {
            // With Credits 100 and a pending 25, Credits becomes 125 and the reward resets to 0,
            // so a second call adds nothing.
            Credits += CurrentCreditReward;
            CurrentCreditReward = 0;
        }

        internal void ActivateTrinkets(string type)
        {
            // ScriptTarget is matched ignoring case, so "start" matches "Start". Trinkets without
            // a script are skipped. One with a script needs a non-null ScriptTarget, since Equals
            // is called on it.
            foreach (var trinket in PlayerTrinkets.Where(p =>
                !string.IsNullOrEmpty(p.Script) && p.ScriptTarget.Equals(type, StringComparison.InvariantCultureIgnoreCase)))
            {
                Misc.Singleton<Core.ScriptManager>.Get().RunScript(trinket.Script);
            }
        }
    }
}
