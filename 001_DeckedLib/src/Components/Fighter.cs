/*
 * Models one combatant in a card battle: its health, stamina, block, dodge, strength, super bar,
 * hand of cards and active effects. TakeTurn plays a card by building a TurnAction with its
 * targets, raising the action values with pending bonuses and immediate effects, and passing it to
 * the card-played manager's observers. As an observer, UpdateSubscriber runs the immediate actions
 * of any turn action that names this fighter as self or enemy. Incoming stat changes pass through
 * ChangeHealth, which applies dodge, then block, then health. SetStats needs CharacterName set
 * first and, for non-players, an assigned HealthBar; ResetForNextRound and ResetPlayerForBattle
 * clear per-round and per-battle state.
 */
using Artemis.Interface;
using Coroutine;
using Decked.Lib.Core;
using Decked.Lib.Core.CardplayedHandler;
using Decked.Lib.Enums;
using Decked.Lib.GameObjects;
using Decked.Lib.Misc;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Decked.Lib.Components
{
    /// <summary>
    /// The turnActions list and ActivateInternal come from TurnActionHandlerBase. Members marked
    /// JsonIgnore are left out of Newtonsoft serialization, while ID, IsPlayer, CharacterName,
    /// Credits, CurrentEffects, Consumables, Moniker and the public Trinkets and KeyItems fields
    /// are written.
    /// </summary>
    public class Fighter : TurnActionHandlerBase, ITurnActionHandler, ITurnObserver, IComponent
    {
        [JsonIgnore]
        public AnimatedBar HealthBar;

        [JsonIgnore]
        public Microsoft.Xna.Framework.Color startcolor;

        [JsonIgnore]
        public Microsoft.Xna.Framework.Color CurrentColor;

        /// <summary>
        /// The card an enemy will play next. GetNextCard sets it, and PlayCurrentCard and
        /// GetCurrentCard read it.
        /// </summary>
        private CardDetail currentCard;

        [JsonIgnore]
        private readonly IDecked _decked;

        /// <summary>
        /// Maps each status type to a count of remaining rounds. AddStatus adds to the count,
        /// ResetForNextRound takes one off and drops the entry at zero or below, and
        /// ResetPlayerForBattle empties the map.
        /// </summary>
        [JsonIgnore]
        private readonly Dictionary<EffectTypes, int> _statusEffects = new Dictionary<EffectTypes, int>();

        [JsonIgnore]
        public MonoGame.Extended.Sprites.AnimatedSprite Sprite;

        /// <summary>
        /// Lets PlayAnimation skip a request for the animation already playing. It starts empty, so
        /// the first request always plays.
        /// </summary>
        [JsonIgnore]
        private string lastAnimationPlayed = string.Empty;

        public string Moniker => "Fighter";

        /// <summary>
        /// Has the form "&lt;first ten characters of a new Guid&gt;_&lt;entity id&gt;", which
        /// GetEntityId parses back.
        /// </summary>
        public string ID { get; set; }

        [JsonIgnore]
        public Microsoft.Xna.Framework.Vector2 Position { get; set; }

        [JsonIgnore]
        public int MaxHealth { get; set; }

        [JsonIgnore]
        public int CurrentHealth { get; set; }

        [JsonIgnore]
        public Hand Hand { get; set; }

        [JsonIgnore]
        public int MaxStamina { get; set; }

        [JsonIgnore]
        public int CurrentStamina { get; set; }

        public List<Effect> CurrentEffects { get; set; }

        [JsonIgnore]
        public string CharacterIcon { get; set; }

        /// <summary>
        /// A fighter counts as dead at exactly zero health as well as below it.
        /// </summary>
        [JsonIgnore]
        public bool IsDead => CurrentHealth <= 0;

        public bool IsPlayer { get; set; }

        [JsonIgnore]
        public int Block { get; set; }

        [JsonIgnore]
        public int Dodge { get; set; }

        [JsonIgnore]
        public int Strength { get; set; }

        [JsonIgnore]
        public int SuperBar { get; set; }

        public string CharacterName { get; set; }

        public int Credits { get; set; }

        [JsonIgnore]
        public Label ActionLabel { get; set; }

        [JsonIgnore]
        public Image ActionImage { get; set; }

        [JsonIgnore]
        public ActivationTypes ActivationType => ActivationTypes.Immediate;

        public List<Consumable> Consumables { get; set; }

        /// <summary>
        /// UpdateTurnAction adds these pending bonuses to the matching actions of every card
        /// played. Nothing in this class sets them back to zero.
        /// </summary>
        [JsonIgnore]
        public int NextAttackDamage { get; set; }

        [JsonIgnore]
        public int NextBlockAmount { get; set; }

        [JsonIgnore]
        public int NextDodgeAmount { get; set; }

        [JsonIgnore]
        public int NextStaminaAmount { get; set; }

        [JsonIgnore]
        public int NextStrengthAmount { get; set; }

        [JsonIgnore]
        public int NextSuperBarAmount { get; set; }

        [JsonIgnore]
        public int NextHealthAmount { get; set; }

        [JsonIgnore]
        public int NextBleedingAmount { get; set; }

        [JsonIgnore]
        public int NextBurningAmount { get; set; }

        /// <summary>
        /// Holds the original Stance card, not the clone, as set by TakeTurn.
        /// </summary>
        [JsonIgnore]
        public CardDetail CurrentStance { get; set; }

        /// <summary>
        /// Each list holds turn actions that TakeTurn queued because the played card had actions
        /// with that activation type. ChangeHealth, ProcessBlocking and ProcessDodging fire them
        /// through ActivateInternal, and Reset clears all three each round.
        /// </summary>
        [JsonIgnore]
        public List<TurnAction> OnAttacked = new List<TurnAction>();

        [JsonIgnore]
        public List<TurnAction> OnDodged = new List<TurnAction>();

        [JsonIgnore]
        public List<TurnAction> OnBlocked = new List<TurnAction>();

        /// <summary>
        /// For the player, SetStats replaces this with the run's trinkets. TakeTurn runs the script
        /// of every trinket whose ScriptTarget is "card".
        /// </summary>
        public HashSet<Trinket> Trinkets = new HashSet<Trinket>();

        public HashSet<KeyItemTypes> KeyItems = new HashSet<KeyItemTypes>();

        public Fighter(IDecked decked, int entityId, bool isPlayer = false) : base(decked)
        {
            // An enemy needs a hand to exist here because SetStats pushes its deck into it.
            // SetStats replaces a player's hand with the run's hand.
            Hand = new Hand();
            _decked = decked;
            IsPlayer = isPlayer;
            SetId(entityId);
            CurrentEffects = new List<Effect>();
        }

        public void SetId(int entityId)
        {
            // For example, entity id 7 gives something like "3f2a9c1b-4_7". The ten Guid
            // characters include a hyphen but never an underscore, so splitting on '_' always puts
            // the entity id at index 1.
            ID = $"{Guid.NewGuid().ToString().Substring(0, 10)}_{entityId}";
        }

        public int GetEntityId()
        {
            // int.Parse throws if the part after the underscore is not a number, and the indexer
            // throws if ID has no underscore.
            return int.Parse(ID.Split(new char[] { '_' })[1]);
        }

        /// <summary>
        /// Builds a new Effect and appends it, even if one with the same name exists. The
        /// concatenatedList argument is split on '|' into tags, so "a|b" gives two tags, while null
        /// or empty gives none.
        /// </summary>
        public void AddEffect(string name, ActivationTypes activationType, EffectTypes effectType, int value, DurationTypes duration, TargetTypes target, Modifiers modifier, string concatenatedList)
        {
            List<Tag> tags = new List<Tag>();
            if (!string.IsNullOrEmpty(concatenatedList))
            {
                tags.AddRange(concatenatedList.Split(new char[] { '|' }).Select(p => new Tag() { Name = p }));
            }

            Effect e = new Effect()
            {
                Name = name,
                ActivationType = activationType,
                EffectType = effectType,
                Value = value,
                Duration = duration,
                Tags = tags,
                Modifier = modifier,
                Target = target
            };

            CurrentEffects.Add(e);
        }

        public void ApplyEffects(CardAction cardAction, TurnAction turnAction)
        {
            // Only effects whose activation type matches the one worked out here fire. For an
            // immediate Block action that type is OnBlocked.
            ActivationTypes activationType = GetLogicalActivationType(cardAction, turnAction);

            // Uncompleted effects are routed by Target to one or more fighters through ChangeStat,
            // each started as a coroutine. Attack effects pass a negated value, so Value 4 becomes
            // -4, and Stance effects do nothing.
            foreach (Effect effect in CurrentEffects.Where(p => p.ActivationType == activationType && !p.Completed))
            {
                switch (effect.Target)
                {
                    case TargetTypes.Self:
                        switch (effect.EffectType)
                        {
                            case EffectTypes.Stance:
                                break;
                            case EffectTypes.Attack:
                                // First() needs at least one enemy in the turn action and throws
                                // InvalidOperationException on an empty list.
                                Coroutine.CoroutineHandler.Start(_decked.EntityManager.ChangeStat(-effect.Value, effect.EffectType, turnAction.Enemies.First()));
                                break;
                            default:
                                Coroutine.CoroutineHandler.Start(_decked.EntityManager.ChangeStat(effect.Value, effect.EffectType, turnAction.Enemies.First()));
                                break;
                        }
                        break;

                    case TargetTypes.Enemy:
                        switch (effect.EffectType)
                        {
                            case EffectTypes.Stance:
                                break;
                            case EffectTypes.Attack:
                                Coroutine.CoroutineHandler.Start(_decked.EntityManager.ChangeStat(-effect.Value, effect.EffectType, turnAction.Self));
                                break;
                            default:
                                Coroutine.CoroutineHandler.Start(_decked.EntityManager.ChangeStat(effect.Value, effect.EffectType, turnAction.Self));
                                break;
                        }
                        break;

                    case TargetTypes.AllEnemies:
                        switch (effect.EffectType)
                        {
                            case EffectTypes.Stance:
                                break;
                            case EffectTypes.Attack:
                                foreach (Fighter fighter in turnAction.Enemies)
                                {
                                    Coroutine.CoroutineHandler.Start(_decked.EntityManager.ChangeStat(-effect.Value, effect.EffectType, fighter));
                                }
                                break;
                            default:
                                foreach (Fighter fighter in turnAction.Enemies)
                                {
                                    Coroutine.CoroutineHandler.Start(_decked.EntityManager.ChangeStat(effect.Value, effect.EffectType, fighter));
                                }
                                break;
                        }
                        break;

                    case TargetTypes.AnyAlly:
                        // Indexes the allies with a value from Utility.GetRandom, so Allies must
                        // not be empty.
                        Fighter ally = turnAction.Allies.ToArray()[Utility.GetRandom(0, turnAction.Allies.Count)];
                        switch (effect.EffectType)
                        {
                            case EffectTypes.Stance:
                                break;
                            case EffectTypes.Attack:
                                Coroutine.CoroutineHandler.Start(_decked.EntityManager.ChangeStat(-effect.Value, effect.EffectType, ally));
                                break;
                            default:
                                Coroutine.CoroutineHandler.Start(_decked.EntityManager.ChangeStat(effect.Value, effect.EffectType, ally));
                                break;
                        }
                        break;

                    case TargetTypes.AllAllies:
                        switch (effect.EffectType)
                        {
                            case EffectTypes.Stance:
                                break;
                            case EffectTypes.Attack:
                                foreach (Fighter fighter in turnAction.Allies)
                                {
                                    Coroutine.CoroutineHandler.Start(_decked.EntityManager.ChangeStat(-effect.Value, effect.EffectType, fighter));
                                }
                                break;
                            default:
                                foreach (Fighter fighter in turnAction.Allies)
                                {
                                    Coroutine.CoroutineHandler.Start(_decked.EntityManager.ChangeStat(effect.Value, effect.EffectType, fighter));
                                }
                                break;
                        }
                        break;

                    case TargetTypes.AnyEnemy:
                        Fighter enemy = turnAction.Enemies.ToArray()[Utility.GetRandom(0, turnAction.Enemies.Count)];
                        switch (effect.EffectType)
                        {
                            case EffectTypes.Stance:
                                break;
                            case EffectTypes.Attack:
                                Coroutine.CoroutineHandler.Start(_decked.EntityManager.ChangeStat(-effect.Value, effect.EffectType, enemy));
                                break;
                            default:
                                Coroutine.CoroutineHandler.Start(_decked.EntityManager.ChangeStat(effect.Value, effect.EffectType, enemy));
                                break;
                        }
                        break;

                    case TargetTypes.Ally:
                        switch (effect.EffectType)
                        {
                            case EffectTypes.Stance:
                                break;
                            case EffectTypes.Attack:
                                // First() throws if the turn action has no allies.
                                Coroutine.CoroutineHandler.Start(_decked.EntityManager.ChangeStat(-effect.Value, effect.EffectType, turnAction.Allies.First()));
                                break;
                            default:
                                Coroutine.CoroutineHandler.Start(_decked.EntityManager.ChangeStat(effect.Value, effect.EffectType, turnAction.Allies.First()));
                                break;
                        }
                        break;
                }

                // A OneTime effect is marked Completed after its first application, so later
                // filters skip it. ResetForNextRound or RemoveEffects then takes it out of the
                // list.
                if (effect.Duration == DurationTypes.OneTime)
                {
                    effect.Completed = true;
                }
            }
        }

        /// <summary>
        /// A non-immediate card action keeps its own activation type. An immediate one maps from
        /// its effect type to the matching trigger, so an immediate Attack gives OnAttacked.
        /// Immediate actions of any other effect type stay Immediate.
        /// </summary>
        private ActivationTypes GetLogicalActivationType(CardAction cardAction, TurnAction turnAction)
        {
            if (cardAction.ActivationType != ActivationTypes.Immediate)
            {
                return cardAction.ActivationType;
            }

            switch (cardAction.CardEffectType)
            {
                case EffectTypes.Attack:
                    return ActivationTypes.OnAttacked;

                case EffectTypes.Block:
                    return ActivationTypes.OnBlocked;

                case EffectTypes.Dodge:
                    return ActivationTypes.OnDodged;

                case EffectTypes.Bleeding:
                    return ActivationTypes.OnBleedingApplied;

                case EffectTypes.Burning:
                    return ActivationTypes.OnBurningApplied;

                default:
                    return cardAction.ActivationType;
            }
        }

        public void SetStats()
        {
            // The name match ignores case. Single throws unless exactly one character matches.
            Character characterProperties = Singleton<GameManager>.Get().Data.Characters.Single(p => p.Name.Equals(CharacterName.ToLowerInvariant(), System.StringComparison.InvariantCultureIgnoreCase));
            List<Trinket> trinkets = Singleton<GameManager>.Get().PlayerData.CurrentRun.PlayerTrinkets;

            if (IsPlayer)
            {
                MaxHealth = characterProperties.MaximumHealth;
                // An entity id of 999 skips loading health from the current run, leaving
                // CurrentHealth as it was.
                if (GetEntityId() != 999)
                {
                    CurrentHealth = Singleton<GameManager>.Get().PlayerData.CurrentRun.PlayerHealth;
                }
                Strength = 0;
                // The player starts at 5 stamina before trinkets. Two +1 Stamina trinket effects
                // give MaxStamina 7, and CurrentStamina is refilled to match.
                MaxStamina = 5;
                CurrentStamina = 5;

                foreach (IEnumerable<Effect> trinketEffects in trinkets.Select(p => p.TrinketEffects.Where(q => q.Effect.EffectType == EffectTypes.Stamina).Select(z => z.Effect)))
                {
                    foreach (Effect effect in trinketEffects)
                    {
                        MaxStamina += effect.Value;
                        CurrentStamina = MaxStamina;
                    }
                }

                foreach (IEnumerable<Effect> trinketEffects in trinkets.Select(p => p.TrinketEffects.Where(q => q.Effect.EffectType == EffectTypes.Strength).Select(z => z.Effect)))
                {
                    foreach (Effect effect in trinketEffects)
                    {
                        Strength += effect.Value;
                    }
                }

                // Attack trinket effects are not applied here. They join CurrentEffects so that
                // ApplyEffects fires them on their activation type.
                foreach (IEnumerable<Effect> trinketEffects in trinkets.Select(p => p.TrinketEffects.Where(q => q.Effect.EffectType == EffectTypes.Attack).Select(z => z.Effect)))
                {
                    CurrentEffects.AddRange(trinketEffects);
                }

                // The player has no health bar. ChangeHealth touches HealthBar only for
                // non-players.
                HealthBar = null;
                Trinkets = trinkets.ToHashSet();
                Hand = Singleton<GameManager>.Get().PlayerData.CurrentRun.PlayerHand;
                // The run's hand is shuffled before a fresh hand is dealt at the game's maximum
                // hand size.
                Hand.ShuffleDeck();
                Hand.ResetHand(Singleton<GameManager>.Get().MaximumCardsInHand);
            }
            else
            {
                // Enemy stats come from the character data. HealthBar must already be assigned
                // here, or the next lines throw.
                CurrentHealth = characterProperties.CurrentHealth;
                CharacterIcon = characterProperties.CharacterAsset;
                MaxHealth = characterProperties.MaximumHealth;
                HealthBar.CurrentValue = CurrentHealth;
                HealthBar.MaximumValue = MaxHealth;
                MaxStamina = 1;
                CurrentStamina = 1;

                foreach (IEnumerable<Effect> trinketEffects in characterProperties.CharacterTrinkets.Select(p => p.Trinket.TrinketEffects.Where(q => q.Effect.EffectType == EffectTypes.Stamina).Select(z => z.Effect)))
                {
                    foreach (Effect effect in trinketEffects)
                    {
                        MaxStamina += effect.Value;
                        CurrentStamina = MaxStamina;
                    }
                }

                foreach (IEnumerable<Effect> trinketEffects in characterProperties.CharacterTrinkets.Select(p => p.Trinket.TrinketEffects.Where(q => q.Effect.EffectType == EffectTypes.Strength).Select(z => z.Effect)))
                {
                    foreach (Effect effect in trinketEffects)
                    {
                        Strength += effect.Value;
                    }
                }

                // Pushes every card from the character data onto the enemy's deck, in the order
                // GetCards returns them.
                foreach (CardDetail card in characterProperties.GetCards())
                {
                    Hand.CardsInDeck.Push(card);
                }

                // Picks the first card the enemy will play and builds its intent label and icon.
                GetNextCard();
                Credits = Utility.GetRandom(1, 20);
            }

            // From here on, this fighter receives every turn action that NotifyObservers sends,
            // through UpdateSubscriber.
            _decked.CardPlayedManager.AddObserver(this);
        }

        /// <summary>
        /// A negative value is damage and a positive value is healing. With Block 3, no dodge and
        /// -5, blocking returns -2, so health drops by 2. With Block 5 the whole hit is absorbed
        /// and the method returns before any number, sound or animation. Dead fighters ignore every
        /// change.
        /// </summary>
        public void ChangeHealth(int value)
        {
            if (IsDead)
            {
                return;
            }

            // OnAttacked actions fire before dodge and block, so they run even when the hit is
            // fully absorbed.
            ActivateInternal(ActivationTypes.OnAttacked, OnAttacked);

            int valueLeft = value;

            valueLeft = ProcessDodging(valueLeft);

            valueLeft = ProcessBlocking(valueLeft);

            if (valueLeft == 0)
            {
                return;
            }

            // The random hit sound plays only for damage, not for healing.
            if (valueLeft < 0)
            {
                _decked.SoundManager.PlaySound($"sounds/hits/{Utility.GetRandom(1, 18)}");
            }

            _decked.EntityManager.AddDamageNumber(valueLeft, (int)Position.X, (int)Position.Y);

            CurrentHealth += valueLeft;

            if (!IsPlayer)
            {
                HealthBar.CurrentValue = CurrentHealth;
            }
            else
            {
                // HealthLost accumulates valueLeft, which is negative in this branch.
                if (valueLeft > 0)
                {
                    Singleton<GameManager>.Get().PlayerData.CurrentRun.CurrentStats.HealthHealed += valueLeft;
                }
                else
                {
                    Singleton<GameManager>.Get().PlayerData.CurrentRun.CurrentStats.HealthLost += valueLeft;
                }
            }

            PlayAnimation("hurt", "idle");

            // Besides playing the death animation, CheckForDeath copies the player's health into
            // the current run.
            CheckForDeath();
        }

        /// <summary>
        /// Block absorbs the size of any nonzero value, whatever its sign. With Block 3 and -5,
        /// valueLeft is -2 and Block goes to -2, then is clamped to 0, so -2 passes on. With Block
        /// 5, Block drops to 0 and nothing passes on. Each absorbed hit fires OnBlocked and adds 1
        /// to the super bar.
        /// </summary>
        private int ProcessBlocking(int value)
        {
            if (Block == 0)
            {
                return value;
            }

            if (Block > 0)
            {
                int valueLeft = Block - Math.Abs(value);

                Block -= Math.Abs(value);

                ActivateInternal(ActivationTypes.OnBlocked, OnBlocked);

                ChangeSuperBar(1);

                if (Block < 0)
                {
                    Block = 0;
                    return valueLeft;
                }
                else
                {
                    return 0;
                }
            }

            return value;
        }

        /// <summary>
        /// With dodge available, any nonzero value is reduced to 1, so one point of Dodge cancels a
        /// whole hit of any size and fires OnDodged. A zero value passes through untouched.
        /// </summary>
        private int ProcessDodging(int value)
        {
            if (Dodge == 0)
            {
                return value;
            }

            if (Math.Abs(value) > 0)
            {
                value = 1;
            }
            else
            {
                return value;
            }

            if (Dodge >= value)
            {
                Dodge -= value;

                ActivateInternal(ActivationTypes.OnDodged, OnDodged);

                return 0;
            }

            if (Dodge < 0)
            {
                Dodge = 0;
            }

            return value;
        }

        /// <summary>
        /// Gets the player ready for a new battle. It refills stamina, clears statuses and marks
        /// every effect not lasting the entire run as Completed, which ResetForNextRound later
        /// removes. It then reloads the run's hand, resets it with zero, clears block and dodge and
        /// asks for five cards on screen.
        /// </summary>
        public void ResetPlayerForBattle()
        {
            CurrentStamina = MaxStamina;
            _statusEffects.Clear();
            CurrentEffects.Where(p => p.Duration != DurationTypes.EntireRun).ToList().ForEach(p => p.Completed = true);
            _decked.EntityManager.ExpireAllCards();
            Hand = Singleton<GameManager>.Get().PlayerData.CurrentRun.PlayerHand;
            Hand.ResetHand(0);
            PlayAnimation("idle");
            Block = 0;
            Dodge = 0;

            _decked.EntityManager.AddCardsToUi(5);
        }

        /// <summary>
        /// Order matters here: statuses tick before removal, so a count of 2 becomes 1 and stays,
        /// while 1 becomes 0 and is dropped. CurrentRound effects are then marked Completed, and
        /// all completed effects go, including OneTime ones from ApplyEffects. Last, Reset clears
        /// the queued trigger lists.
        /// </summary>
        public void ResetForNextRound()
        {
            Block = 0;
            Dodge = 0;

            // The keys are copied with ToList so the dictionary can change while the loop runs
            // over that snapshot.
            foreach (EffectTypes effect in _statusEffects.Keys.ToList())
            {
                _statusEffects[effect] -= 1;
            }

            foreach (EffectTypes effect in _statusEffects.Keys.ToList())
            {
                if (_statusEffects[effect] <= 0)
                {
                    _statusEffects.Remove(effect);
                }
            }

            CurrentStamina = MaxStamina;

            CheckForDeath();

            CurrentEffects.Where(p => p.Duration == DurationTypes.CurrentRound).ToList().ForEach(p => p.Completed = true);
            CurrentEffects.RemoveAll(p => p.Completed);

            Reset();
        }

        /// <summary>
        /// For a non-player, FightersDefeated goes up by one each time this runs while health is
        /// zero or less.
        /// </summary>
        public void CheckForDeath()
        {
            if (IsPlayer)
            {
                Singleton<GameManager>.Get().PlayerData.CurrentRun.PlayerHealth = CurrentHealth;
            }

            if (CurrentHealth <= 0)
            {
                PlayAnimation("death");

                if (!IsPlayer)
                {
                    Singleton<GameManager>.Get().PlayerData.CurrentRun.CurrentStats.FightersDefeated += 1;
                }
            }
        }

        /// <summary>
        /// Returns early if asked for the animation just recorded. When a follow-up is given, only
        /// the follow-up is recorded, and only once the first animation ends. So "hurt" followed by
        /// "idle" leaves "idle" recorded, and a later "hurt" plays again.
        /// </summary>
        public void PlayAnimation(string animation, string animationToPlayOnCompletion = null)
        {
            if (lastAnimationPlayed.Equals(animation, System.StringComparison.InvariantCultureIgnoreCase))
            {
                return;
            }

            if (string.IsNullOrEmpty(animationToPlayOnCompletion))
            {
                Sprite.Play(animation, null);
                lastAnimationPlayed = animation;
            }
            else
            {
                Sprite.Play(animation, () =>
                {
                    Sprite.Play(animationToPlayOnCompletion);
                    lastAnimationPlayed = animationToPlayOnCompletion;
                });
            }
        }

        public CardDetail GetCurrentCard()
        {
            return currentCard;
        }

        /// <summary>
        /// A dead fighter keeps its previous card and label. Attack cards show a red sword icon and
        /// red value text, and all others show a white dodging icon.
        /// </summary>
        public void GetNextCard()
        {
            if (IsDead)
            {
                return;
            }

            currentCard = Hand.GetNextEnemyCard();

            Microsoft.Xna.Framework.Color imageColor = Microsoft.Xna.Framework.Color.White;
            string imageName = "images/dodging";
            if (currentCard.CardType.IsAttack())
            {
                imageColor = Microsoft.Xna.Framework.Color.Red;
                imageName = "images/spinning-sword";
            }

            // The label text uses the color markup tag around the card's action value, with the
            // color name taken from the chosen color.
            ActionLabel = new Label()
            {
                FontName = "ethno",
                FontSize = _decked.RegularFontSize,
                ShowDropShadow = true,
                Text = $"<c {(imageColor == Microsoft.Xna.Framework.Color.Red ? "Red" : "White")}>{currentCard.CardActionsValue}</c>"
            };

            ActionImage = new Image()
            {
                Name = imageName,
                Color = imageColor
            };
        }

        /// <summary>
        /// Enemy turns target the game's player fighter only when the card has an Attack action.
        /// Otherwise the target is null, so TakeTurn adds no single target.
        /// </summary>
        public void PlayCurrentCard()
        {
            Fighter targetFighter = Singleton<GameManager>.Get().Fighter;

            if (!currentCard.CardActions.Any(p => p.CardEffectType == EffectTypes.Attack))
            {
                targetFighter = null;
            }

            TakeTurn(targetFighter, currentCard);
        }

        /// <summary>
        /// For the player, a gain counts toward BlockAccrued and a loss is added as a negative
        /// value to BlockLost. Only gains play an impact sound.
        /// </summary>
        public void ChangeBlock(int value)
        {
            if (IsPlayer)
            {
                if (value > 0)
                {
                    Singleton<GameManager>.Get().PlayerData.CurrentRun.CurrentStats.BlockAccrued += value;
                }
                else
                {
                    Singleton<GameManager>.Get().PlayerData.CurrentRun.CurrentStats.BlockLost += value;
                }
            }

            if (value > 0)
            {
                _decked.SoundManager.PlaySound($"sounds/impacts/impact.{Utility.GetRandom(1, 10)}");
            }

            Block += value;
        }

        /// <summary>
        /// Same stat tracking as ChangeBlock, but with no sound.
        /// </summary>
        public void ChangeDodge(int value)
        {
            if (IsPlayer)
            {
                if (value > 0)
                {
                    Singleton<GameManager>.Get().PlayerData.CurrentRun.CurrentStats.DodgeAccrued += value;
                }
                else
                {
                    Singleton<GameManager>.Get().PlayerData.CurrentRun.CurrentStats.DodgeLost += value;
                }
            }

            Dodge += value;
        }

        public void ChangeStrength(int value)
        {
            Strength += value;
        }

        public void ChangeSuperBar(int value)
        {
            SuperBar += value;
        }

        /// <summary>
        /// A player's Super card needs a charged super bar, or the turn ends here. The player then
        /// spends stamina and the card is played. An enemy with no stamina left plays nothing.
        /// </summary>
        public void TakeTurn(Fighter selectedTarget, CardDetail card)
        {
            if (IsDead)
            {
                return;
            }

            if (IsPlayer)
            {
                if (ProcessSuperIfNecessary(card) == Actions.CannotBePerformed)
                {
                    return;
                }

                CurrentStamina -= card.StaminaCost;

                Hand.PlayCard(card);
                Singleton<GameManager>.Get().PlayerData.CurrentRun.CurrentStats.CardsPlayed++;
            }
            else
            {
                if (CurrentStamina > 0)
                {
                    Hand.PlayCard(card);
                    Hand.GetNextEnemyCard();
                }
                else
                {
                    return;
                }
            }

            PlayAnimation("attack", "idle");

            // The card is cloned so UpdateTurnAction's bonuses change only this turn's copy, not
            // the card kept in the hand.
            TurnAction turnAction = new TurnAction()
            {
                CardDetail = card.Clone(),
                Self = this,
                ActivationType = ActivationTypes.Immediate
            };

            // The chosen target joins Enemies, Allies or both, depending on what the card targets.
            if (selectedTarget != null)
            {
                if (card.Targets(TargetTypes.Enemy))
                {
                    turnAction.Enemies.Add(selectedTarget);
                }

                if (card.Targets(TargetTypes.Ally))
                {
                    turnAction.Allies.Add(selectedTarget);
                }
            }

            if (card.Targets(TargetTypes.AllEnemies))
            {
                _decked.EntityManager.GetEnemies(this).ForEach(p => turnAction.Enemies.Add(p));
            }

            if (card.Targets(TargetTypes.AnyEnemy))
            {
                List<Fighter> enemies = _decked.EntityManager.GetEnemies(this);
                // Adds one random enemy from the current enemies, so that list must not be empty.
                turnAction.Enemies.Add(enemies[Utility.GetRandom(0, enemies.Count)]);
            }

            if (card.Targets(TargetTypes.AllAllies))
            {
                _decked.EntityManager.GetAllies(this).ForEach(p => turnAction.Allies.Add(p));
            }

            if (card.Targets(TargetTypes.AnyAlly))
            {
                List<Fighter> allies = _decked.EntityManager.GetAllies(this);
                turnAction.Allies.Add(allies[Utility.GetRandom(0, allies.Count)]);
            }

            // The same turnAction object is queued here. UpdateTurnAction runs later on that
            // object, so triggered actions also carry the raised values.
            if (card.CardActions.Any(p => p.ActivationType == ActivationTypes.OnAttacked))
            {
                OnAttacked.Add(turnAction);
            }

            if (card.CardActions.Any(p => p.ActivationType == ActivationTypes.OnDodged))
            {
                OnDodged.Add(turnAction);
            }

            if (card.CardActions.Any(p => p.ActivationType == ActivationTypes.OnBlocked))
            {
                OnBlocked.Add(turnAction);
            }

            // Every trinket with a "card" script target runs its script on every card played,
            // before the stance handling.
            foreach (Trinket trinket in Trinkets.Where(p => p.ScriptTarget.Equals("card")))
            {
                Singleton<ScriptManager>.Get().RunScript(trinket.Script);
            }

            // A Stance card runs its script with Self bound to this fighter and becomes
            // CurrentStance. It is taken out of the graveyard, and the player gets a button to
            // remove the stance.
            if (turnAction.CardDetail.CardType == CardTypes.Stance)
            {
                if (!string.IsNullOrEmpty(turnAction.CardDetail.Script))
                {
                    Singleton<ScriptManager>.Get().AddPropertiesAndRunScript(turnAction.CardDetail.Script, new Dictionary<string, object>()
                    {
                        { "Self", this }
                    });
                }
                CurrentStance = card;
                Hand.Graveyard.Remove(card);
                if (IsPlayer)
                {
                    _decked.EntityManager.AddRemoveStanceButton();
                }
            }

            // Values are raised before observers are notified, so every observer sees the final
            // numbers.
            UpdateTurnAction(turnAction);

            _decked.CardPlayedManager.NotifyObservers(turnAction);

            Singleton<Misc.Logger>.Get().WriteInfo($"Fighter {CharacterName} played {card.Title}");
        }

        /// <summary>
        /// Non-Super cards return NotApplicable. A Super card needs SuperBar above zero and uses up
        /// the whole bar; otherwise the card cannot be played.
        /// </summary>
        private Actions ProcessSuperIfNecessary(CardDetail card)
        {
            if (card.CardType != CardTypes.Super)
            {
                return Actions.NotApplicable;
            }

            if (SuperBar > 0)
            {
                SuperBar = 0;
                return Actions.WasPerformed;
            }

            return Actions.CannotBePerformed;
        }

        /// <summary>
        /// For example, an Attack action of 6 with NextAttackDamage 0, Strength 2 and immediate
        /// Strength effects totaling 1 becomes 9. Attack uses Strength effects, not Attack effects.
        /// Results below zero are clamped to 0, except for Strength and Health. Strength adds only
        /// NextStrengthAmount.
        /// </summary>
        private void UpdateTurnAction(TurnAction turnAction)
        {
            foreach (CardAction cardAction in turnAction.CardDetail.CardActions)
            {
                switch (cardAction.CardEffectType)
                {
                    case EffectTypes.Attack:
                        int immediateEffectsValue = GetImmediateEffectValuesForEffectType(EffectTypes.Strength);
                        cardAction.Value += NextAttackDamage + Strength + immediateEffectsValue;
                        cardAction.Value = cardAction.Value < 0 ? 0 : cardAction.Value;
                        break;

                    case EffectTypes.Block:
                        cardAction.Value += NextBlockAmount + GetImmediateEffectValuesForEffectType(EffectTypes.Block);
                        cardAction.Value = cardAction.Value < 0 ? 0 : cardAction.Value;
                        break;

                    case EffectTypes.Dodge:
                        cardAction.Value += NextDodgeAmount + GetImmediateEffectValuesForEffectType(EffectTypes.Dodge);
                        cardAction.Value = cardAction.Value < 0 ? 0 : cardAction.Value;
                        break;

                    case EffectTypes.Strength:
                        cardAction.Value += NextStrengthAmount;
                        break;

                    case EffectTypes.SuperBar:
                        cardAction.Value += NextSuperBarAmount + GetImmediateEffectValuesForEffectType(EffectTypes.SuperBar);
                        cardAction.Value = cardAction.Value < 0 ? 0 : cardAction.Value;
                        break;

                    case EffectTypes.Stamina:
                        cardAction.Value += NextStaminaAmount + GetImmediateEffectValuesForEffectType(EffectTypes.Stamina);
                        cardAction.Value = cardAction.Value < 0 ? 0 : cardAction.Value;
                        break;

                    case EffectTypes.Burning:
                        cardAction.Value += NextBurningAmount + GetImmediateEffectValuesForEffectType(EffectTypes.Burning);
                        cardAction.Value = cardAction.Value < 0 ? 0 : cardAction.Value;
                        break;

                    case EffectTypes.Bleeding:
                        cardAction.Value += NextBleedingAmount + GetImmediateEffectValuesForEffectType(EffectTypes.Bleeding);
                        cardAction.Value = cardAction.Value < 0 ? 0 : cardAction.Value;
                        break;

                    case EffectTypes.Health:
                        cardAction.Value += NextHealthAmount + GetImmediateEffectValuesForEffectType(EffectTypes.Health);
                        break;
                }
            }
        }

        private int GetImmediateEffectValuesForEffectType(EffectTypes effectType)
        {
            // Sums the values of uncompleted Immediate effects of the given type, or 0 when there
            // are none.
            return CurrentEffects.Where(p => !p.Completed && p.ActivationType == ActivationTypes.Immediate && p.EffectType == effectType).Sum(q => q.Value);
        }

        internal void ChangeStamina(int amount)
        {
            CurrentStamina += amount;
        }

        /// <summary>
        /// The first call for a type stores the amount, and later calls add to it.
        /// </summary>
        internal void AddStatus(EffectTypes effect, int amount)
        {
            if (!_statusEffects.ContainsKey(effect))
            {
                _statusEffects.Add(effect, amount);
            }
            else
            {
                _statusEffects[effect] += amount;
            }
        }

        /// <summary>
        /// Ignores turn actions in which this fighter is neither the actor nor an enemy target. The
        /// turn action is added to the base list only while ActivateInternal runs, so it is not
        /// fired again later.
        /// </summary>
        public void UpdateSubscriber(TurnAction turnAction)
        {
            if (!turnAction.Enemies.Contains(this) && turnAction.Self != this)
            {
                return;
            }

            if (turnAction.CardDetail.CardActions.Any(p => p.ActivationType == ActivationTypes.Immediate))
            {
                turnActions.Add(turnAction);
                ActivateInternal(ActivationTypes.Immediate, turnActions);
                turnActions.Remove(turnAction);
            }
        }

        public void Activate()
        {
        }

        /// <summary>
        /// Clears every queued trigger list and the base turnActions, so queued reactions last for
        /// a single round.
        /// </summary>
        public void Reset()
        {
            OnBlocked.Clear();
            OnAttacked.Clear();
            OnDodged.Clear();
            turnActions.Clear();
        }

        /// <summary>
        /// Marks every effect of the given duration as Completed. RemoveAll then also drops any
        /// effect already completed, whatever its duration.
        /// </summary>
        internal void RemoveEffects(DurationTypes duration)
        {
            foreach (Effect effect in CurrentEffects.Where(p => p.Duration == duration))
            {
                effect.Completed = true;
            }

            CurrentEffects.RemoveAll(p => p.Completed);
        }
    }
}
