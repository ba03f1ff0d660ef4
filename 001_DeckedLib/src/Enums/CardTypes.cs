/*
 * Card categories numbered from 1, covering combo roles, stat effects and kinds of attack. None is
 * 1, not 0.
 */
namespace Decked.Lib.Enums
{
    public enum CardTypes
    {
        None = 1,
        Combo = 2,
        Finisher = 3,
        Super = 4,
        Buff = 5,
        Debuff = 6,
        Health = 7,
        Stamina = 8,
        SuperBar = 9,
        Stance = 10,
        RangedAttack = 11,
        MeleeAttack = 12,
        PreparedAttack = 13,
        TeleportAttack = 14,
    }
}
