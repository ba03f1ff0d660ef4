/*
 * Holds one quest goal, its JsonLogic rule text and the data that rule reads.
 */
using Decked.Lib.Enums;

namespace Decked.Lib.Quests
{
	public class QuestStep
	{
		public bool IsStatisfied { get; set; }
		public bool IsVisibleStep { get; set; } = true;
		public string QuestValidator { get; set; }
		public DataPointTypes DataPoint { get; set; }
		public string StepGoal { get; set; }
		public QuestStepTypes QuestStepType { get; set; }

		/// <summary>
		/// Verb tense follows IsStatisfied, so ToString gives "Defeat Rat" before and "Defeated
		/// Rat" after evaluation.
		/// </summary>
		private string GetQuestStepTypeString()
		{
			switch ( QuestStepType )
			{
				case QuestStepTypes.DefeatEnemy:
					return !IsStatisfied ? "Defeat" : "Defeated";

				case QuestStepTypes.GetItem:
					return !IsStatisfied ? "Get" : "Got";

				case QuestStepTypes.ReachLocation:
					return !IsStatisfied ? "Discover" : "Reached";

				default:
					return "UNIMPLEMENTED QUEST STEP TYPE STRING";
			}
		}

		public override string ToString()
		{
			// StepGoal supplies the object, e.g. a station name or "25 Credits".
			return $"{GetQuestStepTypeString()} {StepGoal}";
		}
	}
}
