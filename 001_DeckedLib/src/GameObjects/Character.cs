/*
 * Describes a character from the game data, with its cards and trinkets wrapped in small entry
 * classes. GetCards turns the listed cards into copies for a run.
 */
using System.Collections.Generic;
using System.Linq;
using Decked.Lib.Enums;

namespace Decked.Lib.GameObjects
{
    /// <summary>
    /// A player character or an enemy as the game data defines it.
    /// </summary>
    public class Character
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public CharacterTypes CharacterType { get; set; }
        public string CharacterAsset { get; set; }
        public int CurrentHealth { get; set; }
        public int MaximumHealth { get; set; }
        public Charactercard[] CharacterCards { get; set; }
        public Charactertrinket[] CharacterTrinkets { get; set; }

        public IEnumerable<CardDetail> GetCards()
        {
            // Select is deferred, so each enumeration calls GetCardDetail again and gives new
            // copies. Every listed card is included, because IsStartingCard is not checked here.
            return CharacterCards.Select(p => p.Card.GetCardDetail());
        }
    }

    public class Charactercard
    {
        public bool IsStartingCard { get; set; }
        public Card Card { get; set; }
    }

    public class Charactertrinket
    {
        public Trinket Trinket { get; set; }
    }
}
