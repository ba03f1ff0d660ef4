/*
 * Holds one map station: position, line colour, features, quest giver, price and whether it has
 * been discovered. GetName rebuilds the display label on every call and stores it in the public
 * Name field, so reading Name directly can give a stale label.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.Linq;
using Decked.Lib.Enums;
using Decked.Lib.Quests;

namespace Decked.Lib.Components
{
    public class Station
    {
        public string Name;
        public Vector2 Position { get; set; }
        
        public string RealName { get; set; }

        public SubwayLineColors SubwayLineColor { get; set; }
        public List<FeatureTypes> Features { get; set; }

        public QuestGiver QuestGiver { get; set; }
        public bool Discovered { get; set; }
        public int Price { get; set; }

        public Station()
        {
            Features = new List<FeatureTypes>();
        }

        public void SetName(string name)
        {
            RealName = name;
        }

        /// <summary>
        /// For an undiscovered station this gives "???" followed by the price line.
        /// </summary>
        public string GetNameWithPrice()
        {
            return $"{GetName()}\n${Price}";
        }
        
        /// <summary>
        /// Returns a ref to Name, so a caller can bind to or overwrite that field until the next
        /// call rebuilds it. Example: discovered, RealName "X", features Shop and Boss gives
        /// "X\nShop\nBoss".
        /// </summary>
        public ref string GetName()
        {
            if (Discovered)
            {
                if (Features.Any())
                {
                    Name = $"{RealName}\n{string.Join("\n", Features)}";
                }
                else
                {
                    // A discovered station with no RealName shows as an empty string.
                    Name = RealName ?? "";
                }
            }
            else
            {
                Name = "???";
            }
            
            return ref Name;
        }
    }
}
