/*
 * Goal of a quest step: get an item, defeat an enemy or reach a location.
 */
namespace Decked.Lib.Enums
{
    public enum QuestStepTypes
    {
        GetItem,
        DefeatEnemy,
        ReachLocation,
    }
}
