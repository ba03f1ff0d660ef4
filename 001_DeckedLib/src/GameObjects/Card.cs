/*
 * Turns a card definition from the game data into the CardDetail copy that a run works with and
 * changes; Character.GetCards calls this for each card a character lists.
 */
using System.Collections.Generic;
using Decked.Lib.Enums;
using Microsoft.Xna.Framework;

namespace Decked.Lib.GameObjects
{
    /// <summary>
    /// A card as the game data defines it; GetCardDetail makes the copy that a run holds.
    /// </summary>
    public class Card
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public int Cost { get; set; }
        public string Icon { get; set; }
        public Color CardColor { get; set; }
        public Color ActionColor { get; set; }
        public string ActionDetails { get; set; }
        public string CardTypeDisplay { get; set; }
        public int StaminaCost { get; set; }
        public CardTypes CardType { get; set; }
        public HandTypes HandType { get; set; }
        public DeckTypes DeckType { get; set; }
        public List<CardAction> CardActions { get; set; }
        public string Script { get; set; }

        public CardDetail GetCardDetail()
        {
            // The initializer shares this card's CardActions list, and Clone then swaps in fresh
            // CardAction copies, so changing an action's Value on the returned detail leaves this
            // definition unchanged. CostIconColor starts at SpringGreen until UpdateCostIconColor
            // runs.
            return new CardDetail
            {
                Title = Title,
                Description = Description,
                Cost = Cost,
                Icon = Icon,
                CardColor = CardColor,
                ActionColor = ActionColor,
                ActionDetails = ActionDetails,
                CardTypeDisplay = CardTypeDisplay,
                StaminaCost = StaminaCost,
                CardType = CardType,
                CardActions = CardActions,
                Script = Script
            }.Clone();
        }
    }
}
