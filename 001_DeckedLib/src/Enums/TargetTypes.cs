/*
 * Who a card or effect targets, numbered from 1. None is 8, not 0.
 */
namespace Decked.Lib.Enums
{
    public enum TargetTypes
    {
        Self = 1,
        Enemy = 2,
        AllEnemies = 3,
        AnyAlly = 4,
        AllAllies = 5,
        AnyEnemy = 6,
        Ally = 7,
        None = 8,
    }
}
