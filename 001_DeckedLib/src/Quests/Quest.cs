/*
 * Describes a quest offered at a station: its steps, a completion flag and a reward stored as a
 * type plus a string value. GetReward turns that string into a typed object, looking up cards and
 * trinkets by exact title or name in the GameManager singleton's data. GetRewardString calls
 * GetReward and then casts the result back according to the same reward type to build a readable
 * label.
 */
using Decked.Lib.Core;
using Decked.Lib.Enums;
using Decked.Lib.GameObjects;
using Decked.Lib.Misc;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Decked.Lib.Quests
{
    public class Quest
    {
        public Quest()
        {
            QuestSteps = new List<QuestStep>();
        }

        public string QuestGiverName { get; set; }
        public string StationName { get; set; }
        public List<QuestStep> QuestSteps { get; set; }
        public bool Completed { get; set; }
        public QuestRewardTypes QuestReward { get; internal set; }
        public string QuestRewardValue { get; internal set; }
        public string QuestName { get; set; }

        /// <summary>
        /// Credits are parsed as an int and key items as an enum name. Cards and Trinkets use
        /// Single, so the value must match exactly one entry or the call throws. Any other type,
        /// Level included, returns the raw string.
        /// </summary>
        public object GetReward()
        {
            switch (QuestReward)
            {
                case QuestRewardTypes.Credits:
                    return int.Parse(QuestRewardValue);

                case QuestRewardTypes.Cards:
                    return Singleton<GameManager>.Get().Data.Cards.Single(p => p.Title.Equals(QuestRewardValue));

                case QuestRewardTypes.Trinkets:
                    return Singleton<GameManager>.Get().Data.Trinkets.Single(p => p.Name.Equals(QuestRewardValue));

                case QuestRewardTypes.KeyItem:
                    return (KeyItemTypes)Enum.Parse(typeof(KeyItemTypes), QuestRewardValue);

                default:
                    return QuestRewardValue;
            }
        }

        public string GetRewardString()
        {
            object reward = GetReward();

            switch (QuestReward)
            {
                case QuestRewardTypes.Credits:
                    return $"{reward} Credits";

                case QuestRewardTypes.Cards:
                    return $"{((Card)reward).Title} Card";

                case QuestRewardTypes.Trinkets:
                    return $"{((Trinket)reward).Name} Trinket";

                case QuestRewardTypes.Level:
                    return "Level up";

                case QuestRewardTypes.KeyItem:
                    return $"{reward} KeyItem";
            }

            // Returned for any reward type that has no case in the switch above.
            return "ERRORERRORERRORERRORERROR";
        }

        public override string ToString()
        {
            return QuestName;
        }
    }
}
