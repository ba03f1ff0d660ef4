/*
 * Data shape for a story node: text, level, up to four choices each with a choice text and an
 * outcome text, and arrays of outcomes and child stories. Outcome and ChildStory declare no
 * members, and ParentStory is typed as object.
 */
namespace Decked.Lib.GameObjects
{
    public class Story
    {
        public string StoryText { get; set; }
        public int Level { get; set; }
        public object ParentStory { get; set; }
        public string StoryChoice1Text { get; set; }
        public string StoryChoice1OutcomeText { get; set; }
        public string StoryChoice2Text { get; set; }
        public string StoryChoice2OutcomeText { get; set; }
        public string StoryChoice3Text { get; set; }
        public string StoryChoice3OutcomeText { get; set; }
        public string StoryChoice4Text { get; set; }
        public string StoryChoice4OutcomeText { get; set; }

        public Outcome[] Outcomes { get; set; }
        public ChildStory[] ChildStories { get; set; }
    }

    public class Outcome
    {
    }

    public class ChildStory
    {
    }
}
