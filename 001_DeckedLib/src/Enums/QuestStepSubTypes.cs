/*
 * Categories of item that a quest step can refer to.
 */
namespace Decked.Lib.Enums
{
    public enum QuestStepSubTypes
    {
        KeyItem,
        Trinket,
        Card,
        Credits,
        Consumable
    }
}
