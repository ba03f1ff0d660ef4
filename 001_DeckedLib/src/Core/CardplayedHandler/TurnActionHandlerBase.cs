/*
 * Shared logic behind the activation handlers: each subclass collects turn actions whose card has
 * an action of its activation type, then calls ActivateInternal, which applies the matching card
 * actions to the chosen targets through the entity manager. Stat changes come back from the entity
 * manager and are started as coroutines, and every hit target then gets the card action's effects
 * applied. After processing, a turn action is marked completed unless its own activation type is
 * attacked, blocked or dodged, so those can be processed again on later activations.
 */
using System.Collections.Generic;
using System.Linq;
using Decked.Lib.Components;
using Decked.Lib.Enums;
using Decked.Lib.GameObjects;
using Decked.Lib.Misc;
using Newtonsoft.Json;
using static Coroutine.CoroutineHandler;

namespace Decked.Lib.Core.CardplayedHandler;
public class TurnActionHandlerBase {
    private readonly IDecked _game;

    /// <summary>
    /// Filled by the subclasses' UpdateSubscriber and cleared by their Reset; it is public, so any
    /// holder of a handler can read or change it.
    /// </summary>
    public List<TurnAction> turnActions = new();

    protected TurnActionHandlerBase(IDecked game) {
        _game = game;
    }

    /// <summary>
    /// Walks only the turn actions that are not yet completed and, for each, only the card actions
    /// matching activationType; the list comes in as a parameter rather than being read from the
    /// field. For Attack the value is negated, so an attack of 5 becomes ChangeStat(-5, ...) and
    /// lowers the target's stat, while any other effect passes its value unchanged, e.g. a value of
    /// 3 stays +3.
    /// </summary>
    protected void ActivateInternal(ActivationTypes activationType,List<TurnAction> turnActions) {
        foreach(var turnAction in turnActions.Where(p => p.Completed == false)) {
            foreach(var cardAction in turnAction.CardDetail.CardActions.Where(p => p.ActivationType == activationType)) {
                switch(cardAction.Target) {
                    // Stance stores the card as the fighter's current stance and runs the card's
                    // script with the fighter bound to the name "Self"; DrawCard passes Value to
                    // AddCardToFighter; DiscardCard changes no stat. Every branch then applies the
                    // card action's effects to Self.
                    case TargetTypes.Self:
                        switch(cardAction.CardEffectType) {
                            case EffectTypes.Attack:
                                Start(_game.EntityManager.ChangeStat(-cardAction.Value,cardAction.CardEffectType,turnAction.Self)); //negative because we are changing a card param like health
                                break;
                            case EffectTypes.Stance:
                                turnAction.Self.CurrentStance = turnAction.CardDetail;
                                Singleton<ScriptManager>.Get().AddPropertiesAndRunScript(turnAction.CardDetail.Script,new Dictionary<string, object> { { "Self",turnAction.Self } });
                                break;
                            case EffectTypes.DrawCard:
                                Start(_game.EntityManager.AddCardToFighter(turnAction.Self,cardAction.Value));
                                break;
                            case EffectTypes.DiscardCard:
                                break;
                            default:
                                Start(_game.EntityManager.ChangeStat(cardAction.Value,cardAction.CardEffectType,turnAction.Self));
                                break;
                        }
                        turnAction.Self.ApplyEffects(cardAction,turnAction);
                        break;
                    case TargetTypes.Enemy:
                        // Only the first enemy is hit, and First() throws if Enemies is empty. An
                        // attack also sends the attacker to that enemy's position and back, at
                        // speed 22 in fast battle mode or 15 otherwise.
                        if(cardAction.CardEffectType == Enums.EffectTypes.Attack) {
                            Start(_game.EntityManager.ChangeStat(-cardAction.Value,cardAction.CardEffectType,turnAction.Enemies.First()));
                            _game.EntityManager.AddMovingObjectDestinationToEntity(turnAction.Self.GetEntityId(),
                                new MovingObjectDestination {
                                    OriginalPosition = turnAction.Self.Position,
                                    Position = turnAction.Enemies.First().Position,
                                    ReturnToOriginalPosition = true,
                                    Speed = Singleton<GameManager>.Get().PlayerData.PreferenceData.FastBattleMode ? 22 : 15
                                });
                        } else {
                            Start(_game.EntityManager.ChangeStat(cardAction.Value,cardAction.CardEffectType,turnAction.Enemies.First()));
                        }
                        turnAction.Enemies.First().ApplyEffects(cardAction,turnAction);
                        break;
                    case TargetTypes.AllEnemies:
                        // Attacks skip any enemy that shares Self's ID, while other effects change
                        // every enemy; effects are still applied to all enemies, that one
                        // included.
                        if(cardAction.CardEffectType == Enums.EffectTypes.Attack) {
                            foreach(var target in turnAction.Enemies.Where(p => p.ID != turnAction.Self.ID)) {
                                Start(_game.EntityManager.ChangeStat(-cardAction.Value,cardAction.CardEffectType,target));
                            }
                        } else {
                            foreach(var target in turnAction.Enemies) {
                                Start(_game.EntityManager.ChangeStat(cardAction.Value,cardAction.CardEffectType,target));
                            }
                        }
                        foreach(var target in turnAction.Enemies) {
                            target.ApplyEffects(cardAction,turnAction);
                        }
                        break;
                    case TargetTypes.AnyEnemy:
                        // One enemy is picked by an index from Utility.GetRandom(0, Count) over an
                        // array copy of Enemies. It is then treated like a single Enemy target,
                        // but without the movement.
                        var randomEnemy = turnAction.Enemies.ToArray()[Utility.GetRandom(0,turnAction.Enemies.Count)];
                        if(cardAction.CardEffectType == Enums.EffectTypes.Attack) {
                            Start(_game.EntityManager.ChangeStat(-cardAction.Value,cardAction.CardEffectType,randomEnemy));
                        } else {
                            Start(_game.EntityManager.ChangeStat(cardAction.Value,cardAction.CardEffectType,randomEnemy));
                        }
                        randomEnemy.ApplyEffects(cardAction,turnAction);
                        break;
                    case TargetTypes.AnyAlly:
                        // Same selection as for the random enemy, drawn from Allies instead.
                        var randomAlly = turnAction.Allies.ToArray()[Utility.GetRandom(0,turnAction.Allies.Count)];
                        if(cardAction.CardEffectType == Enums.EffectTypes.Attack) {
                            Start(_game.EntityManager.ChangeStat(-cardAction.Value,cardAction.CardEffectType,randomAlly));
                        } else {
                            Start(_game.EntityManager.ChangeStat(cardAction.Value,cardAction.CardEffectType,randomAlly));
                        }
                        randomAlly.ApplyEffects(cardAction,turnAction);
                        break;
                    case TargetTypes.AllAllies:
                        // Self gets the same change as the allies, in a separate call after the
                        // loop, and its effects are applied after theirs.
                        if(cardAction.CardEffectType == Enums.EffectTypes.Attack) {
                            foreach(var target in turnAction.Allies) {
                                Start(_game.EntityManager.ChangeStat(-cardAction.Value,cardAction.CardEffectType,target));
                            }
                            Start(_game.EntityManager.ChangeStat(-cardAction.Value,cardAction.CardEffectType,turnAction.Self));
                        } else {
                            foreach(var target in turnAction.Allies) {
                                Start(_game.EntityManager.ChangeStat(cardAction.Value,cardAction.CardEffectType,target));
                            }
                            Start(_game.EntityManager.ChangeStat(cardAction.Value,cardAction.CardEffectType,turnAction.Self));
                        }

                        foreach(var target in turnAction.Allies) {
                            target.ApplyEffects(cardAction,turnAction);
                        }

                        turnAction.Self.ApplyEffects(cardAction,turnAction);

                        break;
                }
            }
            // Turn actions whose own activation type is OnAttacked, OnBlocked or OnDodged stay
            // incomplete, so a later activation processes them again; all others are done after
            // one pass.
            turnAction.Completed = turnAction.ActivationType != ActivationTypes.OnAttacked &&
                                    turnAction.ActivationType != ActivationTypes.OnBlocked &&
                                    turnAction.ActivationType != ActivationTypes.OnDodged;

            //write all turn actions
            Singleton<Logger>.Get().WriteInfo(JsonConvert.SerializeObject(turnAction,new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }));
        }
    }
}
