/*
 * Describes an NPC who hands out quests from a station, keeping the active quest and the ones
 * before it.
 */
using System.Collections.Generic;
using System.Linq;
using Decked.Lib.Core;
using Decked.Lib.Enums;
using Decked.Lib.Misc;
using Newtonsoft.Json;

namespace Decked.Lib.Quests
{
	public class QuestGiver
	{
		public Quest CurrentQuest { get; set; }
		public List<Quest> PreviousQuests { get; set; }

		public string Name { get; set; }
		public string StationName { get; set; }
		[JsonIgnore]
		public Dialog Dialog { get; set; }
		public Personalities Personality { get; set; }

		public QuestGiver()
		{
			PreviousQuests = new List<Quest>();

			// Needs GameManager data loaded first: exactly one dialog must be named after the
			// personality, or Single throws. Dialog is not serialized and is rebuilt here.
			var dialogs = Singleton<GameManager>.Get().Data.Dialogs;
			Personality = Personalities.Happy;
			Dialog = dialogs.Single( p => p.Name.Equals( Personality.ToString() ) );
		}

		public override string ToString()
		{
			return $"{Personality} {Name} at {StationName} station";
		}
	}
}
