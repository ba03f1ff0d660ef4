/*
 * IsAttack returns true only for the ranged, melee, prepared and teleport attack card types, and
 * false for any other value.
 */
using System;

namespace Decked.Lib.Enums
{
    public static class CardTypeExtension
    {
        public static Boolean IsAttack(this CardTypes cardType)
        {
            switch (cardType)
            {
                case CardTypes.RangedAttack:
                case CardTypes.MeleeAttack:
                case CardTypes.PreparedAttack:
                case CardTypes.TeleportAttack:
                    return true;
                    
            }
            return false;
        }
    }
}
