/*
 * Builds quests for quest givers and later checks them against the player's current state.
 * GenerateQuest archives the giver's previous quest. It then builds either a special quest, when
 * the giver shares a name with a character, or a normal one: a random step plus a final step to
 * reach the giver's station. It then sets the reward and names the quest from its first step. Each
 * step stores a JsonLogic rule as text and the kind of data it reads. EvaluateQuest applies each
 * rule to what GetData builds and marks the quest complete when every step passes.
 */
using Decked.Lib.Core;
using Decked.Lib.Enums;
using Decked.Lib.Misc;
using Newtonsoft.Json.Linq;
using JsonLogic.Net;
using System.Linq;
using System.Collections.Generic;
using System;

namespace Decked.Lib.Quests
{
	public class QuestEngine : Singleton<QuestEngine>
	{
		public Quest GenerateQuest( string questGiverName )
		{
			// Giver state lives on the GameManager singleton; the new quest is written straight
			// onto the giver, and every helper below edits it in place through
			// questGiver.CurrentQuest.
			var questGiver = Singleton<GameManager>.Get().GetQuestGiverByName( questGiverName );

			if ( questGiver.CurrentQuest != null)
			{
				questGiver.PreviousQuests.Add( questGiver.CurrentQuest );
			}
			
			questGiver.CurrentQuest = new Quest
			{
				QuestGiverName = questGiverName,
				StationName = questGiver.StationName
			};

			var characters = Singleton<GameManager>.Get().Data.Characters.Select( p => p.Name ).ToList();
			
			// A giver whose name matches a character gets a special quest with a fixed reward; all
			// others go through the random step and reward path.
			if ( characters.Contains( questGiver.Name ) )
			{
				GenerateSpecialQuest( questGiver );
			}
			else
			{
				CreateQuestValidator( questGiver );
				// GetQuestReward must run before AssignReward, which switches on the reward type
				// chosen here.
				GetQuestReward( questGiver );
				AssignReward( questGiver );
			}

			GenerateQuestName( questGiver.CurrentQuest );

			return questGiver.CurrentQuest;
		}

		void GenerateQuestName( Quest quest )
		{
			// Relies on at least one step having been added; First throws on an empty list. A step
			// type with no case leaves QuestName unchanged.
			switch ( quest.QuestSteps.First().QuestStepType )
			{
				case QuestStepTypes.GetItem:
					quest.QuestName = Utility.GetRandomListEntry( "GetQuestNames" );
					break;

				case QuestStepTypes.DefeatEnemy:
					quest.QuestName = Utility.GetRandomListEntry( "DefeatQuestNames" );
					break;

				case QuestStepTypes.ReachLocation:
					quest.QuestName = Utility.GetRandomListEntry( "ReachQuestNames" );
					break;
			}
		}

		/// <summary>
		/// Re-checks every step each call, so a step can turn unsatisfied again if the player's
		/// data changes. Completed is only ever set to true here, never cleared.
		/// </summary>
		public string EvaluateQuest( QuestGiver questGiver )
		{
			var quest = questGiver.CurrentQuest;

			foreach ( var questStep in quest.QuestSteps )
			{
				var json = JObject.Parse( questStep.QuestValidator );
				var jsonLogicEvaluator = new JsonLogicEvaluator( EvaluateOperators.Default );
				var data = GetData( questStep.DataPoint );

				// The rule must evaluate to a bool; the explicit cast throws on any other result.
				questStep.IsStatisfied =
					(bool)jsonLogicEvaluator.Apply(
						json,
						data );
			}

			if ( quest.QuestSteps.All( p => p.IsStatisfied ) )
			{
				questGiver.CurrentQuest.Completed = true;
			}

			return GetQuestMessage( questGiver );
		}

		/// <summary>
		/// Checks run in order: a completed quest wins. Otherwise the last step decides, which for
		/// normal quests is reaching the giver's station.
		/// </summary>
		public string GetQuestMessage( QuestGiver questGiver )
		{
			if ( questGiver.CurrentQuest.Completed )
			{
				return GetQuestMessageInternal( questGiver, QuestMessageTypes.Completed );
			}

			if ( questGiver.CurrentQuest.QuestSteps.Last().IsStatisfied )
			{
				return GetQuestMessageInternal( questGiver, QuestMessageTypes.StepCompleted_Item );
			}

			return GetQuestMessageInternal( questGiver, QuestMessageTypes.Ongoing_Item );
		}

		string GetQuestMessageInternal( QuestGiver questGiver, QuestMessageTypes questMessageType )
		{
			var questDetails = GetQuestDetails( questGiver, questMessageType );

			var message =
				questGiver.Dialog.Grammar.Flatten( $"#{questMessageType}#", questDetails );

			if ( String.IsNullOrEmpty( message ) )
			{
				// A blank expansion is replaced by a fixed error string so callers always get
				// non-empty text.
				return "ERROROROROROROROROOOROOROOR40404040404";
			}

			return message;
		}

		Dictionary<string, string> GetQuestDetails(
			QuestGiver questGiver,
			QuestMessageTypes questMessageType )
		{
			// Gives the grammar a fixed items value and the giver's station as location; neither
			// argument beyond the station name affects the result.
			return new Dictionary<string, string>
			{
				["items"] = "bananas",
				["location"] = questGiver.StationName
			};
		}

		private void GenerateSpecialQuest( QuestGiver questGiver )
		{
			// Single throws unless exactly one character has this name; GenerateQuest only calls
			// this after confirming at least one match.
			var character = Singleton<GameManager>.Get().Data.Characters.Single( p => p.Name.Equals( questGiver.Name ) );

			switch ( character.CharacterType )
			{
				default:
					var numberOfSteps = 1;

					// First step: collect a random amount of credits (see the Credits branch of
					// CreateValidatorInternal).
					questGiver.CurrentQuest.QuestSteps.Add( CreateValidatorInternal( questGiver, QuestStepTypes.GetItem, QuestStepSubTypes.Credits ) );

					for ( int i = 0; i < numberOfSteps; i++ )
					{
						questGiver.CurrentQuest.QuestSteps.Add(
							new QuestStep
							{
								QuestValidator = ( "{`!`:[{`if`:[{`missing`:[`" + questGiver.Name + "`]},true,false]}]}" ).Replace( "`", "\"" ),
								DataPoint = DataPointTypes.PlayerDefeatedEnemies,
								QuestStepType = QuestStepTypes.DefeatEnemy,
								StepGoal = "Defeat " + questGiver.Name
							} );
					}

					questGiver.CurrentQuest.QuestReward = QuestRewardTypes.Cards;
					// Throws if the character has no cards. The reward is set directly, so
					// AssignReward is not used for special quests.
					questGiver.CurrentQuest.QuestRewardValue =
						character.CharacterCards.First().Card.Title;
					break;
			}
		}

		/// <summary>
		/// Fills QuestRewardValue for the reward type already on the quest.
		/// </summary>
		void AssignReward( QuestGiver questGiver )
		{
			var playerData = Singleton<GameManager>.Get().PlayerData;
			var fighter = Singleton<GameManager>.Get().Fighter;

			switch ( questGiver.CurrentQuest.QuestReward )
			{
				case QuestRewardTypes.Credits:
					// Scales with game level: at level 2 this is GetRandom(20, 100).
					questGiver.CurrentQuest.QuestRewardValue =
						(Utility.GetRandom( playerData.CurrentGameLevel * 10,
							playerData.CurrentGameLevel * 50 )).ToString();
					break;

				case QuestRewardTypes.Cards:
					questGiver.CurrentQuest.QuestRewardValue =
						Singleton<GameManager>.Get().GetCard().Title;
					break;

				case QuestRewardTypes.Trinkets:
					var trinkets =
						Singleton<GameManager>.Get().Data.Trinkets.Where( p => !fighter.Trinkets.Contains( p ) ).ToList();
					questGiver.CurrentQuest.QuestRewardValue =
						trinkets[Utility.GetRandom( 0, trinkets.Count() )].Name;
					break;

				case QuestRewardTypes.KeyItem:
					var keyItems = Enum.GetValues( typeof( KeyItemTypes ) ).Cast<KeyItemTypes>().ToList()
						.Where( p => !fighter.KeyItems.Contains( p ) ).ToList();
					questGiver.CurrentQuest.QuestRewardValue =
						keyItems[Utility.GetRandom( 0, keyItems.Count() )].ToString();
					break;
			}

			// A type with no case leaves the value empty, so the reward falls back to Credits and
			// recurses. The Credits branch always yields a number string, so the recursion stops
			// after that one call.
			if ( String.IsNullOrEmpty( questGiver.CurrentQuest.QuestRewardValue ) )
			{
				questGiver.CurrentQuest.QuestReward = QuestRewardTypes.Credits;
				AssignReward( questGiver );
			}
		}

		/// <summary>
		/// Shapes player state for JsonLogic. Credits become an object whose PlayerCredits property
		/// matches the "var" name in credit rules. Collections become dictionaries keyed by name so
		/// "missing" can test membership. ToDictionary throws on duplicate keys, which is why
		/// Distinct precedes it where used.
		/// </summary>
		object GetData( DataPointTypes dataPointType )
		{
			var playerData = Singleton<GameManager>.Get().PlayerData;
			var fighter = Singleton<GameManager>.Get().Fighter;

			switch ( dataPointType )
			{
				case DataPointTypes.PlayerCredits:
					return new {PlayerCredits = Singleton<GameManager>.Get().PlayerData.CurrentRun.Credits};

				case DataPointTypes.PlayerCards:
					var playerCards = fighter.Hand.AllCards.Select( p => p.Title ).Distinct();
					// Names become keys so that JsonLogic "missing" can test them. Two copies of one
					// card give one key.
					return new Dictionary<string, string>(
						playerCards.ToDictionary( p => p, p => p ) );

				case DataPointTypes.PlayerTrinkets:
					var trinkets = fighter.Trinkets.Select( p => p.Name ).Distinct();
					return new Dictionary<string, string>(
						trinkets.ToDictionary( p => p, p => p ) );

				case DataPointTypes.PlayerVisitedStations:
					var visitedStations = playerData.CurrentRun.VisitedStations;
					return new Dictionary<string, string>(
						visitedStations.ToDictionary( p => p, p => p ) );

				case DataPointTypes.PlayerDefeatedEnemies:
					var playerDefeatedEnemies = playerData.CurrentRun.DefeatedEnemies.Distinct();
					return new Dictionary<string, string>(
						playerDefeatedEnemies.ToDictionary( p => p, p => p ) );

				case DataPointTypes.PlayerKeyItems:
					var keyItems = fighter.KeyItems.Select( p => p.ToString() );
					return new Dictionary<string, string>(
						keyItems.ToDictionary( p => p, p => p ) );

				default:
					// Data points with no case here, such as Consumables or PlayerLevel, give an
					// empty string as data.
					return string.Empty;
			}
		}

		private QuestStepTypes GetQuestStepType()
		{
			var questStepTypes = Enum.GetValues( typeof( QuestStepTypes ) );

			// Past 80% of event stations visited, e.g. more than 8 of 10, ReachLocation is passed
			// with weight 0 instead of a uniform pick over all step types.
			if ( Singleton<GameManager>.Get().PlayerData.CurrentRun.VisitedStations.Count >
			     Singleton<GameManager>.Get().PlayerData.CurrentRun.Map.GetAllEventStations().Count * 0.8f )
			{
				return Utility.GetWeightedRandomEnum<QuestStepTypes>( QuestStepTypes.ReachLocation, 0 );
			}

			return Utility.RandomEnum<QuestStepTypes>();
		}

		void GetQuestReward( QuestGiver questGiver )
		{
			var fighter = Singleton<GameManager>.Get().Fighter;
			// Checks are ordered and the first match wins: under 50 credits favours Credits, then
			// under 20 cards favours Cards, then under 3 trinkets favours Trinkets; otherwise a
			// uniform pick.
			if ( Singleton<GameManager>.Get().PlayerData.CurrentRun.Credits < 50 )
			{
				questGiver.CurrentQuest.QuestReward = Utility.GetWeightedRandomEnum<QuestRewardTypes>(
					QuestRewardTypes.Credits, 60 );
				return;
			}

			if ( fighter.Hand.AllCards.Count() < 20 )
			{
				questGiver.CurrentQuest.QuestReward = Utility.GetWeightedRandomEnum<QuestRewardTypes>(
					QuestRewardTypes.Cards, 70 );
				return;
			}

			if ( fighter.Trinkets.Count() < 3 )
			{
				questGiver.CurrentQuest.QuestReward = Utility.GetWeightedRandomEnum<QuestRewardTypes>(
					QuestRewardTypes.Trinkets, 60 );
				return;
			}

			questGiver.CurrentQuest.QuestReward = Utility.RandomEnum<QuestRewardTypes>();
		}

		private QuestStepSubTypes GetQuestStepSubType()
		{
			var questStepTypes = Enum.GetValues( typeof( QuestStepSubTypes ) );
			var playerData = Singleton<GameManager>.Get().PlayerData;

			// Consumables are never held, so no step asks for one.
			return Utility.RandomEnum<QuestStepSubTypes>( new List<QuestStepSubTypes> { QuestStepSubTypes.Consumable } );
		}

		void CreateQuestValidator( QuestGiver questGiver )
		{
			// Normal quests always have two steps: a random one, then reaching the giver's own
			// station, which GetQuestMessage reads as the last step.
			var questStepType = GetQuestStepType();

			questGiver.CurrentQuest.QuestSteps.Add( CreateValidatorInternal( questGiver, questStepType ) );

			questGiver.CurrentQuest.QuestSteps.Add(
				new QuestStep
				{
					QuestValidator = ( "{`!`:[{`if`:[{`missing`:[`" + questGiver.StationName +
					                   "`]},true,false]}]}" ).Replace( "`", "\"" ),
					DataPoint = DataPointTypes.PlayerVisitedStations,
					StepGoal = questGiver.StationName,
					QuestStepType = QuestStepTypes.ReachLocation
				} );
		}

		/// <summary>
		/// A subtype passed in overrides the random pick; GenerateSpecialQuest uses this to force
		/// Credits. Any step type without a case falls through to the exception at the end.
		/// </summary>
		QuestStep CreateValidatorInternal( QuestGiver questGiver, QuestStepTypes questStepType, QuestStepSubTypes? questStepSubType = null )
		{
			switch ( questStepType )
			{
				case QuestStepTypes.GetItem:
					var subStepType = questStepSubType ?? GetQuestStepSubType();

					// Placeholder data point; each handled subtype overwrites it.
					DataPointTypes dataPoint = DataPointTypes.PlayerLevel;
					string itemToGet = String.Empty;

					switch ( subStepType )
					{
						case QuestStepSubTypes.KeyItem:
							// Key items the fighter already holds are excluded from the draw.
							itemToGet = Utility.RandomEnum<KeyItemTypes>(
								Singleton<GameManager>.Get().Fighter.KeyItems.ToList() ).ToString();
							dataPoint = DataPointTypes.PlayerKeyItems;
							break;

						case QuestStepSubTypes.Trinket:
							itemToGet =
								Utility.GetRandomListEntry(
									Singleton<GameManager>.Get().Data.Trinkets.Select( p => p.Name ).ToList(),
									Singleton<GameManager>.Get().Fighter.Trinkets.Select( p => p.Name ).ToList() );
							dataPoint = DataPointTypes.PlayerTrinkets;
							break;

						case QuestStepSubTypes.Card:
							itemToGet =
								Utility.GetRandomListEntry(
									Singleton<GameManager>.Get().Data.Cards.Select( p => p.Title ).ToList(),
									Singleton<GameManager>.Get().Fighter.Hand.AllCards.Select( p => p.Title ).ToList() );
							dataPoint = DataPointTypes.PlayerCards;
							break;

						case QuestStepSubTypes.Credits:
							itemToGet = (Utility.GetRandom( 10, 30 )).ToString();
							dataPoint = DataPointTypes.PlayerCredits;
							break;

						// Consumable leaves itemToGet empty; GetQuestStepSubType never picks it.
						case QuestStepSubTypes.Consumable:
							dataPoint = DataPointTypes.Consumables;
							break;
					}

					// Credits compare a number instead of testing a key. E.g. amount 25 yields
					// {"if":[{">=":[{"var":"PlayerCredits"},25]}]}, satisfied once the run holds
					// 25 or more credits.
					if ( subStepType == QuestStepSubTypes.Credits )
					{
						return new QuestStep
						{
							QuestValidator = ( "{`if`:[{`>=`:[{`var`:`" + dataPoint +
							                   "`}," + itemToGet + "]}]}" ).Replace(
								"`", "\"" ),
							DataPoint = dataPoint,
							StepGoal = itemToGet + " Credits",
							QuestStepType = questStepType
						};
					}
					else
					{
						return new QuestStep
						{
							QuestValidator =
								( "{`!`:[{`if`:[{`missing`:[`" + itemToGet + "`]},true,false]}]}" ).Replace(
									"`", "\"" ),
							DataPoint = dataPoint,
							StepGoal = itemToGet,
							QuestStepType = questStepType
						};
					}

				case QuestStepTypes.DefeatEnemy:
					// Any character can be the target, including special-quest givers.
					var enemies = Singleton<GameManager>.Get().Data.Characters.Select( p => p.Name )
						.ToList();
					var enemy = enemies[Utility.GetRandom( 0, enemies.Count )];

					return new QuestStep
					{
						QuestValidator =
							( "{`!`:[{`if`:[{`missing`:[`" + enemy +
							  "`]},true,false]}]}" ).Replace( "`", "\"" ),
						DataPoint = DataPointTypes.PlayerDefeatedEnemies,
						QuestStepType = questStepType,
						StepGoal = enemy
					};

				case QuestStepTypes.ReachLocation:
					var subwayLines = Singleton<GameManager>.Get().PlayerData.CurrentRun.Map.Subways;
					// Candidate stations are gathered across every subway line, skipping ones
					// already visited, matched by RealName.
					var stations = subwayLines.SelectMany( p =>
							p.Stations.Where( q =>
								!Singleton<GameManager>.Get().PlayerData.CurrentRun.VisitedStations.Contains(
									q.RealName ) ) )
						.ToList();
					var station = stations[Utility.GetRandom( 0, stations.Count )];

					return new QuestStep
					{
						QuestValidator =
							( "{`!`:[{`if`:[{`missing`:[`" + station.RealName +
							  "`]},true,false]}]}" ).Replace( "`", "\"" ),
						DataPoint = DataPointTypes.PlayerVisitedStations,
						QuestStepType = questStepType,
						StepGoal = station.RealName
					};
			}

			throw new NotImplementedException( $"{questStepType} is not implemented!" );
		}
	}
}
