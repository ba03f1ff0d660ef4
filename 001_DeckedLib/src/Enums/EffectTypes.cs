/*
 * Effect kinds numbered from 1: combat stats, status conditions, travel cost, stance change, and
 * drawing or discarding cards.
 */
namespace Decked.Lib.Enums
{
    public enum EffectTypes
    {
        Attack = 1,
        Block = 2,
        Dodge = 3,
        Strength = 4,
        SuperBar = 5,
        Stamina = 6,
        Burning = 7,
        Bleeding = 8,
        Nothing = 9,
        Stun = 10,
        TravelCost = 11,
        Health = 12,
        Prone = 13,
        Juggled = 14,
        Stance = 15,
        DrawCard = 16,
        DiscardCard = 17,
    }
}
