/*
 * Kinds of reward a quest can give.
 */
namespace Decked.Lib.Enums
{
    public enum QuestRewardTypes
    {
        Credits,
        Cards,
        Trinkets,
        Level,
        KeyItem,
    }
}
