using System;

namespace Decked.Lib.Enums
{
    /// <summary>
    /// Any card type not listed below counts as not an attack.
    /// </summary>
    public class CardTypeExtension
    {
        public static Boolean IsAttack(CardTypes cardType)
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
