using System.Collections.Generic;
using System.Linq;
using Artemis.Interface;
using Decked.Lib.Core;
using Decked.Lib.Enums;
using Decked.Lib.Misc;
using Microsoft.Xna.Framework;

namespace Decked.Lib.GameObjects
{
    /// <summary>
    /// A card as it is held and played during a run. Two details with the same Title are equal,
    /// so a set holds each card once.
    /// </summary>
    public class CardDetail : IComponent
    {
        public string Moniker => "CardDetail";
        public string Title { get; set; }
        public string Description { get; set; }
        public int Cost { get; set; }
        public string Icon { get; set; }
        public Color CardColor { get; set; }
        public Color ActionColor { get; set; }
        /// <summary>
        /// SpringGreen while the card can be played, Red otherwise; RenderSystem picks the
        /// playable texture by it.
        /// </summary>
        public Color CostIconColor { get; set; } = Color.SpringGreen;
        public string ActionDetails { get; set; }
        public string CardTypeDisplay { get; set; }
        public int StaminaCost { get; set; }
        public CardTypes CardType { get; set; }
        public List<CardAction> CardActions { get; set; } = new List<CardAction>();
        public string Script { get; set; }

        /// <summary>
        /// The headline value is the value of the first card action.
        /// </summary>
        public int CardActionsValue => CardActions.FirstOrDefault()?.Value ?? 0;

        /// <summary>
        /// A card is playable when its stamina cost fits, and a Super card also needs a super bar.
        /// </summary>
        public void UpdateCostIconColor()
        {
            var fighter = Singleton<GameManager>.Get().Fighter;
            var playable = StaminaCost <= fighter.CurrentStamina && (CardType != CardTypes.Super || fighter.SuperBar > 0);
            CostIconColor = playable ? Color.SpringGreen : Color.Red;
        }

        public bool Targets(TargetTypes target)
        {
            return CardActions.Any(p => p.Target == target);
        }

        public bool IsAttack()
        {
            return CardType.IsAttack();
        }

        /// <summary>
        /// A deep copy: the card actions are copied too, so their values can change on the copy
        /// alone.
        /// </summary>
        public CardDetail Clone()
        {
            var clone = (CardDetail)MemberwiseClone();
            clone.CardActions = CardActions.Select(p => new CardAction
            {
                ActivationType = p.ActivationType,
                CardEffectType = p.CardEffectType,
                Target = p.Target,
                Value = p.Value
            }).ToList();
            return clone;
        }

        public override bool Equals(object obj)
        {
            return obj is CardDetail other && other.Title == Title;
        }

        public override int GetHashCode()
        {
            return Title?.GetHashCode() ?? 0;
        }
    }
}
