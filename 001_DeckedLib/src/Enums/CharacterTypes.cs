/*
 * Character roles numbered from 1, from regular foes through bosses to the player.
 */
namespace Decked.Lib.Enums;

public enum CharacterTypes
{
    Regular = 1,
    Elite = 2,
    MidBoss = 3,
    Boss = 4,
    Sensei = 5,
    Store = 6,
    QuestGiver = 7,
    Player = 8,
}
