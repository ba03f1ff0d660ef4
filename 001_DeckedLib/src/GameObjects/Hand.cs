using System.Collections.Generic;
using System.Linq;
using Decked.Lib.Misc;

namespace Decked.Lib.GameObjects
{
    /// <summary>
    /// A fighter's cards: the whole deck of the run, the draw pile, the hand and the graveyard.
    /// </summary>
    public class Hand
    {
        public List<CardDetail> AllCards { get; set; } = new List<CardDetail>();
        public Stack<CardDetail> CardsInDeck { get; set; } = new Stack<CardDetail>();
        public List<CardDetail> CardsInHand { get; set; } = new List<CardDetail>();
        public List<CardDetail> Graveyard { get; set; } = new List<CardDetail>();

        /// <summary>
        /// The whole deck goes back into the draw pile in a random order.
        /// </summary>
        public void ShuffleDeck()
        {
            CardsInDeck = new Stack<CardDetail>(AllCards.OrderBy(p => Utility.GetRandom(0, int.MaxValue)));
            Graveyard.Clear();
        }

        /// <summary>
        /// Empties the hand into a freshly shuffled deck, then deals the given number of cards.
        /// </summary>
        public void ResetHand(int amount)
        {
            CardsInHand.Clear();
            ShuffleDeck();
            while (CardsInHand.Count < amount && CardsInDeck.Any())
            {
                CardsInHand.Add(CardsInDeck.Pop());
            }
        }

        public void PlayCard(CardDetail card)
        {
            CardsInHand.Remove(card);
            Graveyard.Add(card);
        }

        /// <summary>
        /// An enemy holds one card at a time: it keeps the card until it is played, then draws the
        /// next, and played cards come back once the deck runs out.
        /// </summary>
        public CardDetail GetNextEnemyCard()
        {
            if (!CardsInHand.Any())
            {
                FillDeckFromGraveyard();
                CardsInHand.Add(CardsInDeck.Pop());
            }

            return CardsInHand.First();
        }

        public void FillDeckFromGraveyard()
        {
            if (CardsInDeck.Any())
            {
                return;
            }

            CardsInDeck = new Stack<CardDetail>(Graveyard.OrderBy(p => Utility.GetRandom(0, int.MaxValue)));
            Graveyard.Clear();
        }
    }
}
