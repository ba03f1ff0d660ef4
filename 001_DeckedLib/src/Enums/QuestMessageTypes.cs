/*
 * Quest message kinds. Each step kind (item, defeated, location) has a just-started, an ongoing, a
 * step-completed and a hint message. Completed, failed and random messages follow.
 */
namespace Decked.Lib.Enums
{
    public enum QuestMessageTypes
    {
        JustStarted_Item,
        JustStarted_Defeated,
        JustStarted_Location,
        
        Ongoing_Item,
        Ongoing_Defeated,
        Ongoing_Location,
        
        StepCompleted_Item,
        StepCompleted_Defeated,
        StepCompleted_Location,
        
        Completed,
        Failed,
        Hint_Item,
        Hint_Defeated,
        Hint_Location,
        
        Random,
    }
}
