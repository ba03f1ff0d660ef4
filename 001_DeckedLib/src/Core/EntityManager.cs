/*
 * Builds the game's screens (title, exposition, character select, map, battle, card lists, shop,
 * story, quest and other modals, plus timed vignettes) as entities in an Artemis EntityWorld, and
 * runs the battle flow on top of them. CreateEntity gives each entity a Rendereable layer and
 * SpatialDetails and records its UniqueId in one per-screen list; the matching Remove method marks
 * those entities Expired and empties the list. Input focus is UiType: SwitchCurrentUiType pushes
 * the prior type on a stack and most Remove methods pop it back, so Add and Remove calls must pair
 * up. Battles run as Coroutine sequences: FightSequence places the characters and HUD, EndRound
 * starts Sequence for the enemy turns, and ChangeStat applies delayed effects and then checks for
 * a win or loss. Run and preference state is read and written through GameManager.Get().
 */
using Artemis;
using Coroutine;
using Decked.Lib.Components;
using Decked.Lib.Core.UserInterface;
using Decked.Lib.Enums;
using Decked.Lib.GameObjects;
using Decked.Lib.Misc;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using MonoGame.Extended;
using MonoGame.Extended.Sprites;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Character = Decked.Lib.GameObjects.Character;
using CharacterTypes = Decked.Lib.Enums.CharacterTypes;

namespace Decked.Lib.Core {
    public class EntityManager : IEntityManager {
        /// <summary>
        /// Multiplier for battle pacing: 0.5 in fast battle mode, otherwise 1. Each Wait(2 *
        /// BattleSpeed) becomes 1 second in fast mode instead of 2, and damage numbers expire after
        /// 1.5 * 0.5 = 0.75 seconds.
        /// </summary>
        public float BattleSpeed => GameManager.Get().PlayerData.PreferenceData.FastBattleMode ? 0.5f : 1f;

        /// <summary>
        /// Every entity built here lives in this world. Lookups by UniqueId go through
        /// _world.EntityManager, while lookups by int Id go through _world.GetEntity.
        /// </summary>
        private readonly EntityWorld _world;

        /// <summary>
        /// Each per-screen list holds the UniqueIds that CreateEntity recorded for one screen. An
        /// entity that expires on its own stays listed until its Remove method runs; that method
        /// then finds it missing and skips it.
        /// </summary>
        private readonly List<long> settingsUI = new();
        private readonly List<long> cardListUi = new();
        private readonly List<long> battleList = new();
        private readonly List<long> titleList = new();
        private readonly List<long> creditsList = new();
        private readonly List<long> vignetteList = new();
        /// <summary>
        /// UniqueIds of the enemy fighter entities. They are also in battleList; GetEnemies
        /// resolves them to Fighter components each time it is called, and RemoveBattleUi clears
        /// the list.
        /// </summary>
        private readonly List<long> _enemies = new();
        /// <summary>
        /// Read by GetAllies when the asking fighter is the player.
        /// </summary>
        private readonly List<long> _allies = new();
        private readonly List<long> mapUi = new();
        private readonly List<long> expositionList = new();
        private readonly List<long> characterSelectList = new();
        private readonly List<long> shopList = new();
        private readonly List<long> storyList = new();
        private readonly List<long> questList = new();
        private readonly List<long> gameOverList = new();
        private readonly List<long> travelDeniedList = new();
        private readonly IDecked _game;

        /// <summary>
        /// The screen that currently owns input. IsControlLive compares against it, and buttons and
        /// tooltips carry the UiType they belong to.
        /// </summary>
        public UiTypes UiType { get; set; }

        /// <summary>
        /// Peeks at the stack without popping it, and returns None when the stack is empty.
        /// </summary>
        public UiTypes PreviousUiType {
            get {
                return !_previousUiTypes.Any() ? UiTypes.None : _previousUiTypes.Peek();
            }
        }

        /// <summary>
        /// History of earlier UI types. SwitchCurrentUiType pushes onto it and SetPreviousUiType
        /// pops it.
        /// </summary>
        public Stack<UiTypes> _previousUiTypes { get; set; }

        /// <summary>
        /// A single speed shared by the parallax backgrounds on the map, title, exposition,
        /// character select, credits and game-over screens.
        /// </summary>
        private readonly int _parallaxSpeed = 100;

        /// <summary>
        /// Starts with an empty history and UiType Title, but creates no entities; AddTitleUi must
        /// run to put the title screen in the world.
        /// </summary>
        public EntityManager(EntityWorld world, IDecked game) {
            _world = world;
            _game = game;
            _previousUiTypes = new Stack<UiTypes>();
            UiType = UiTypes.Title;
        }

        /// <summary>
        /// Builds the map overlay. When newMap is true, or the run has no saved map, it generates a
        /// map and saves the player data at once; otherwise it reuses the run's map. In either case
        /// the station buttons and tooltips are rebuilt from that map.
        /// </summary>
        public void AddMapUi(bool newMap) {
            SwitchCurrentUiType(UiTypes.Map);
            // The same offset moves the tile map entity and every station box, so the stations
            // line up with the tiles drawn under them.
            Vector2 mapOffset = new(60, 30);

            Entity entity = CreateEntity(Layers.ModalBackground, (int)mapOffset.X, (int)mapOffset.Y, mapUi, "Map Tiles");
            TileMap map;
            if (newMap || GameManager.Get().PlayerData.CurrentRun.Map == null) {
                map = new TileMap();
                map.Generate();

                GameManager.Get().PlayerData.CurrentRun.Map = map;
                GameManager.SavePlayerData();
            } else {
                map = GameManager.Get().PlayerData.CurrentRun.Map;
                // When reusing a map with no player Fighter loaded, one is built from the run's
                // player type so that later battle code has a fighter to read.
                if (GameManager.Get().Fighter == null) {
                    // The 999 passed here is the fighter's id only until AddCharacters calls SetId
                    // with the id of the real player entity.
                    Fighter fighter = new(_game, 999, true) {
                        CharacterName = GameManager.Get().PlayerData.CurrentRun.PlayerType.ToString().ToLower()
                    };
                    fighter.SetStats();
                    GameManager.Get().Fighter = fighter;
                }
            }

            entity.AddComponent(map);

            // Trinkets keyed to "map" are activated only when a fresh map was requested, not when
            // an existing map is reopened.
            if (newMap) {
                GameManager.Get().PlayerData.CurrentRun.ActivateTrinkets("map");
            }

            // Only visible subways get markers. Each station gets a tooltip on ModalUI2 and a
            // button on ModalUI with the same square, 2 * subway.Size wide, centred on the scaled
            // station point. For example, station (3,2) with map.Size 40 and subway.Size 10 gives
            // x = 120 - 10 + 60 = 170 and y = 80 - 10 + 30 = 100, a 20x20 box centred on
            // (180,110).
            foreach (SubwayLine subway in map.Subways.Where(p => !p.Invisible)) {
                foreach (Station station in subway.Stations) {
                    Entity stationTooltip = CreateEntity(Layers.ModalUI2, ((int)station.Position.X * map.Size) - subway.Size + (int)mapOffset.X, ((int)station.Position.Y * map.Size) - subway.Size + (int)mapOffset.Y, mapUi, "Subway Tooltip", subway.Size * 2, subway.Size * 2);
                    stationTooltip.AddComponent(new ToolTip(0.01f, typeof(Station), station) {
                        Text = station.GetNameWithPrice(),
                        BackgroundColor = subway.Color,
                        UiType = UiTypes.Map
                    });

                    Entity stationBox = CreateEntity(Layers.ModalUI, ((int)station.Position.X * map.Size) - subway.Size + (int)mapOffset.X, ((int)station.Position.Y * map.Size) - subway.Size + (int)mapOffset.Y, mapUi, "Subway Button", subway.Size * 2, subway.Size * 2);
                    stationBox.AddComponent(new Button() {
                        ButtonImage = "images/subway",
                        ButtonType = ButtonTypes.Image,
                        Color = subway.Color,
                        UiType = UiTypes.Map,
                        ButtonAction = () => GoToStation(station)
                    });
                }
            }

            // The close button exists only during a battle, because GoToStation refuses travel
            // then. Outside a battle the map is removed by GoToStation's feature branches.
            if (GameManager.Get().PlayerData.CurrentRun.IsInBattle) {
                Entity closeButton = CreateEntity(Layers.ModalUI, _game.GameWidth - 90, 20, mapUi, "Map close button", 70, 70);
                closeButton.AddComponent(new Button() {
                    ButtonType = ButtonTypes.Image,
                    ButtonImage = "gui/close",
                    Color = Color.White,
                    UiType = UiTypes.Map,
                    ButtonAction = RemoveMapUi
                });
            }

            Entity questButton = CreateEntity(Layers.ModalUI, _game.GameWidth - 250, 20, mapUi, "Map quest button", 70, 70);
            questButton.AddComponent(new Button() {
                ButtonType = ButtonTypes.Image,
                ButtonImage = "gui/book",
                Color = Color.White,
                UiType = UiTypes.Map,
                ButtonAction = AddQuestUi
            });

            Entity cardsButton = CreateEntity(Layers.ModalUI, _game.GameWidth - 170, 20, mapUi, "Cards button", 70, 70);
            cardsButton.AddComponent(new Button() {
                ButtonType = ButtonTypes.Image,
                ButtonImage = "gui/card-pick",
                Color = Color.White,
                UiType = UiTypes.Map,
                ButtonAction = () => AddCardListUi(CardListTypes.All)
            });

            // Starts with empty text and is found by its CurrentStation classification.
            // CalculateCurrentStationPrices runs right after the map is built.
            Entity currentStation = CreateEntity(Layers.ModalUI, 70, 40, mapUi, "Map current station", 200, 200);
            currentStation.AddComponent(new Label() {
                Classification = Classifications.CurrentStation,
                Text = "",
                FontName = "ethno",
                FontSize = _game.RegularFontSize,
                DrawPanel = true
            });
            GameManager.Get().CalculateCurrentStationPrices();

            // The parallax background is added only outside a battle, so during a battle the
            // battle scene stays visible around the map.
            if (!GameManager.Get().PlayerData.CurrentRun.IsInBattle) {
                Entity firstParallax = CreateEntity(Layers.Background, 0, 0, mapUi, "parallax background");
                firstParallax.AddComponent(new Parallax() {
                    Name = "gui/paralax",
                    Speed = _parallaxSpeed
                });
            }


            // Drawn on ModalUI3, above the map's other layers, and identified by the CreditAmount
            // classification like the battle HUD's credit label.
            Entity battleCredits = CreateEntity(Layers.ModalUI3, 850, 40, mapUi, "Battle credits", 70, 200);
            battleCredits.AddComponent(new Label() {
                Classification = Classifications.CreditAmount,
                Color = Color.LightGray,
                FontName = "ethno",
                FontSize = _game.RegularFontSize,
                Text = "0",
                ShowDropShadow = true,
                DrawPanel = true,
                PanelColor = Color.Black
            });
        }

        /// <summary>
        /// Moves the run to a station when it is affordable and no battle is running. The feature
        /// checks are separate ifs, so a station with several features runs every matching branch
        /// in order: Event, Shop, Grunt/Midboss, Sensei, Boss. Each branch calls RemoveMapUi, and
        /// each such call pops the UI history once.
        /// </summary>
        private void GoToStation(Station station) {
            if (GameManager.Get().PlayerData.CurrentRun.IsInBattle) {
                return;
            }

            // A price equal to the credits is allowed: with 50 credits and a price of 50 the trip
            // goes ahead and leaves 0.
            if (station.Price > GameManager.Get().PlayerData.CurrentRun.Credits) {
                AddTravelDeniedModalUi();
                return;
            }

            // Credits are taken and the visit is recorded before any feature screen opens, so a
            // shop opened below already sees the lower balance.
            GameManager.Get().PlayerData.CurrentRun.Credits -= station.Price;
            GameManager.Get().PlayerData.CurrentRun.CurrentStats.TotalStationsVisited++;

            station.Discovered = true;
            GameManager.Get().PlayerData.CurrentRun.CurrentStation = station;
            GameManager.Get().PlayerData.CurrentRun.VisitedStations.Add(station.RealName);
            // Prices are recalculated for the new current station.
            GameManager.Get().CalculateCurrentStationPrices();

            if (station.Features.Contains(FeatureTypes.Event)) {
                RemoveMapUi();
                AddStoryUi();
            }

            if (station.Features.Contains(FeatureTypes.Shop)) {
                RemoveMapUi();
                AddShopUi();
            }

            if (station.Features.Contains(FeatureTypes.Grunt) || station.Features.Contains(FeatureTypes.Midboss)) {
                RemoveMapUi();
                // A Grunt station passes null, which makes AddCharacters pick 1–3 regular enemies;
                // a Midboss station passes Midboss, which picks one midboss.
                StartBattle(station.Features.Contains(FeatureTypes.Midboss) ? FeatureTypes.Midboss : null);
            }

            if (station.Features.Contains(FeatureTypes.Sensei)) {
                RemoveMapUi();
                AddStoryUi();
            }

            if (station.Features.Contains(FeatureTypes.Boss)) {
                RemoveMapUi();
                StartBattle(FeatureTypes.Boss);
            }
        }

        /// <summary>
        /// Builds the battle HUD after AddCharacters has placed the fighters. It switches input to
        /// Battle, lets GameManager start the battle, adds the backgrounds, stat bars, trinket
        /// icons and buttons, and then creates card entities for the hand the run already holds.
        /// </summary>
        public void AddBattleElements() {
            SwitchCurrentUiType(UiTypes.Battle);

            GameManager.StartBattle(_game);

            var playerTrinkets = GameManager.Get().PlayerData.CurrentRun.PlayerTrinkets;
            // The random number's string is used directly as the background image name.
            int r = Utility.GetRandom(1, 41);
            Entity background = CreateEntity(Layers.Background, 0, 0, battleList, "Battle background", _game.GameWidth, _game.GameHeight);
            background.AddComponent(new Image() {
                Name = r.ToString(),
                Classification = Classifications.Background,
                Color = Color.White
            });

            // Covers the full width and the top 300 pixels of the screen.
            Entity dragParent = CreateEntity(Layers.Background, 0, 0, battleList, "Battle Drag parent", _game.GameWidth, 300);
            dragParent.AddComponent(new DragParent());

            Entity background2 = CreateEntity(Layers.Background2, 0, 0, battleList, "Battleui background", _game.GameWidth, _game.GameHeight);
            background2.AddComponent(new Image() {
                Name = "backgrounds/BattleBackground",
                Color = Color.White
            });

            // The dodge and block icons sit at x 370 and their number labels at x 420. Each shares
            // the PlayerDodge or PlayerBlock classification with its label.
            Entity dodge = CreateEntity(Layers.UI2, 370, 30, battleList, "Player dodge image", 50, 50);
            dodge.AddComponent(new Image() {
                Classification = Classifications.PlayerDodge,
                Color = Color.White,
                Name = "images/dodging"
            });

            Entity block = CreateEntity(Layers.UI2, 370, 80, battleList, "Player block image", 50, 50);
            block.AddComponent(new Image() {
                Classification = Classifications.PlayerBlock,
                Color = Color.White,
                Name = "images/divert"
            });

            Entity dodgeLabel = CreateEntity(Layers.UI2, 420, 30, battleList, "Player dodge", 50, 50);
            dodgeLabel.AddComponent(new Label() {
                Classification = Classifications.PlayerDodge,
                Color = Color.White,
                FontName = "ethno",
                FontSize = _game.RegularFontSize,
                Text = "0",
                ShowDropShadow = true
            });

            Entity blockLabel = CreateEntity(Layers.UI2, 420, 80, battleList, "Player block", 50, 50);
            blockLabel.AddComponent(new Label() {
                Classification = Classifications.PlayerBlock,
                Color = Color.White,
                FontName = "ethno",
                FontSize = _game.RegularFontSize,
                Text = "0",
                ShowDropShadow = true
            });

            // The health, energy and super bars are told apart by classification. The values set
            // here are what the components start with.
            Entity healthbar = CreateEntity(Layers.UI, 25, 20, battleList, "Player health bar", 300, 30);
            healthbar.AddComponent(new AnimatedBar() {
                CurrentValue = 25,
                MaximumValue = 25,
                Name = "HP",
                Classification = Classifications.PlayerHealth
            });

            Entity staminaBar = CreateEntity(Layers.UI, 25, 55, battleList, "Player stamina", 300, 30);
            staminaBar.AddComponent(new AnimatedBar() {
                CurrentValue = 5,
                MaximumValue = 5,
                Name = "Energy",
                Classification = Classifications.PlayerStamina
            });

            Entity superBar = CreateEntity(Layers.UI, 25, 90, battleList, "Player super bar", 300, 30);
            superBar.AddComponent(new AnimatedBar() {
                CurrentValue = 3,
                MaximumValue = 3,
                Name = "Super",
                Classification = Classifications.PlayerSuper
            });

            // Trinket icons are laid out left to right from (500,125) in 60-pixel steps. After the
            // 23rd icon in a row the offset reaches 1380, which is greater than 1366, so the next
            // icon starts a new row 60 pixels lower.
            int x = 0;
            int y = 0;
            foreach (Trinket trinket in playerTrinkets) {
                Entity trinketIcon = CreateEntity(Layers.UI2, 500 + x, 125 + y, battleList, $"Player trinket {trinket.Name}", 50, 50);
                trinketIcon.AddComponent(new NinePatch() {
                    Color = Color.White,
                    Name = "gui/panel"
                });

                trinketIcon.AddComponent(new Image() {
                    Name = $"images/{trinket.Icon}"
                });

                // Tooltip text is the underlined name, the description, and one line per effect. A
                // positive value is green with a plus sign ("Strength +2"). Zero or a negative
                // value is red with the value as is ("Strength -1", or "Strength 0").
                var trinketText = $"<u>{trinket.Name}</u>\n{trinket.Description}\n{string.Join("\n", trinket.TrinketEffects.Select(p => p.Effect.Value > 0 ? $"<c Green>{p.Effect.EffectType} +{p.Effect.Value}</c>" : $"<c Red>{p.Effect.EffectType} {p.Effect.Value}</c>"))}";
                trinketIcon.AddComponent(new ToolTip(0.01f) {
                    Text = trinketText,
                    BackgroundColor = Color.Black,
                    TextColor = Color.White,
                    UiType = UiTypes.Battle,
                    MaxWidth = 400,
                    Offset = new Vector2(50, 90)
                });

                x += 60;
                if (x > 1366) {
                    x = 0;
                    y += 60;
                }
            }

            Entity settings = CreateEntity(Layers.UI, 1250, 20, battleList, "Battle settings button", 70, 70);
            settings.AddComponent(new Button() {
                ButtonImage = "gui/big-gear",
                ButtonType = ButtonTypes.Image,
                Color = Color.LightGreen,
                ButtonAction = AddSettingsUi,
                UiType = UiTypes.Battle
            });

            Entity credits = CreateEntity(Layers.UI, 850, 20, battleList, "Battle credits", 70, 200);
            credits.AddComponent(new Label() {
                Classification = Classifications.CreditAmount,
                Color = Color.White,
                FontName = "ethno",
                FontSize = _game.RegularFontSize,
                Text = "0",
                ShowDropShadow = true
            });

            // Calls with the default CardListTypes.Full, which shows the cards still in the deck.
            Entity showCards = CreateEntity(Layers.UI, 1170, 20, battleList, "Battle show cards button", 70, 70);
            showCards.AddComponent(new Button() {
                ButtonImage = "gui/card-pick",
                ButtonType = ButtonTypes.Image,
                Color = Color.LightBlue,
                ButtonAction = () => AddCardListUi(),
                UiType = UiTypes.Battle
            });

            // Passing false reopens the run's saved map rather than generating a new one.
            Entity showMap = CreateEntity(Layers.UI, 1090, 20, battleList, "Battle map button", 70, 70);
            showMap.AddComponent(new Button() {
                ButtonImage = "images/subway",
                ButtonType = ButtonTypes.Image,
                Color = Color.LightBlue,
                ButtonAction = () => AddMapUi(false),
                UiType = UiTypes.Battle
            });

            // Ending the turn starts the enemy phase coroutine through EndRound.
            Entity endTurn = CreateEntity(Layers.UI, 1200, 620, battleList, "Battle end turn", 60, 100);
            endTurn.AddComponent(new Button() {
                ButtonText = "End Turn",
                ButtonType = ButtonTypes.Text,
                Color = Color.LightGoldenrodYellow,
                ButtonAction = EndRound,
                UiType = UiTypes.Battle
            });

            Entity graveyard = CreateEntity(Layers.UI, 50, 620, battleList, "Battle graveyard button", 60, 60);
            graveyard.AddComponent(new Button() {
                ButtonImage = "images/graveyard",
                ButtonType = ButtonTypes.Image,
                Color = Color.LightCoral,
                ButtonAction = AddGraveyardCardListUI,
                UiType = UiTypes.Battle
            });

            // Only the cards already in the run's hand get entities here; cards drawn later come
            // through the parameterless AddCard.
            foreach (CardDetail card in GameManager.Get().PlayerData.CurrentRun.PlayerHand.CardsInHand) {
                AddCard(card);
            }

            // Music is stopped first, then the battle track is started.
            _game.SoundManager.StopMusic();
            _game.SoundManager.PlayMusic("music/Battle");
        }

        public void AddGraveyardCardListUI() {
            AddCardListUIInternal(CardListTypes.Graveyard);
        }

        public void AddCardListUi(CardListTypes cardListType = CardListTypes.Full) {
            AddCardListUIInternal(cardListType);
        }

        /// <summary>
        /// Opens the card list modal and switches input to CardList; RemoveCardListUi expires every
        /// piece and restores the previous type. Full passes a ToList copy of the deck, while
        /// Graveyard and All pass the hand's collections as they are.
        /// </summary>
        public void AddCardListUIInternal(CardListTypes cardListType) {
            SwitchCurrentUiType(UiTypes.CardList);
            // A translucent black panel sized 1266x668 at (50,50), behind the scroll panel and the
            // list.
            Entity otherBackground = CreateEntity(Layers.ModalUI2, 50, 50, cardListUi, "Battle card list background", 1266, 668);

            otherBackground.AddComponent(new NinePatch() {
                Name = "gui/panel",
                Color = new Color(Color.Black, 70)
            });

            Entity background = CreateEntity(Layers.ModalUI2, 1266, 100, cardListUi, "Battle card list scroll", 1216, 618);
            background.AddComponent(new NinePatch() {
                Name = "gui/panel",
                Color = Color.Blue
            });

            Entity cardListCloseButton = CreateEntity(Layers.ModalUI3, 1266, 50, cardListUi, "Battle card list close button", 50, 50);
            cardListCloseButton.AddComponent(new Button() {
                ButtonImage = "gui/close",
                ButtonType = ButtonTypes.Image,
                Color = Color.White,
                ButtonAction = RemoveCardListUi,
                UiType = UiTypes.CardList
            });

            Entity cardList = CreateEntity(Layers.ModalUI3, 50, 50, cardListUi, "Battle card list", 1266, 668);

            // A list type other than these three leaves the list entity without a CardList
            // component.
            switch (cardListType) {
                case CardListTypes.Graveyard:
                    cardList.AddComponent(new CardList() {
                        CardsToDraw = GameManager.Get().Fighter.Hand.Graveyard,
                        Padding = 80,
                        ScrollAmount = 0,
                        UiType = UiTypes.CardList
                    });
                    break;
                case CardListTypes.Full:
                    cardList.AddComponent(new CardList() {
                        CardsToDraw = GameManager.Get().Fighter.Hand.CardsInDeck.ToList(),
                        Padding = 80,
                        ScrollAmount = 0,
                        UiType = UiTypes.CardList
                    });
                    break;
                case CardListTypes.All:
                    cardList.AddComponent(new CardList() {
                        CardsToDraw = GameManager.Get().Fighter.Hand.AllCards,
                        Padding = 80,
                        ScrollAmount = 0,
                        UiType = UiTypes.CardList
                    });
                    break;
            }
        }

        /// <summary>
        /// Adds one random regular character at a random point (x from GetRandom(100, 1200), y from
        /// GetRandom(150, 420)) and registers it as an enemy.
        /// </summary>
        public void AddEnemy() {
            var possibleCharacters = GameManager.Get().Data.Characters.Where(p => p.CharacterType == CharacterTypes.Regular);
            var characterToChoose = possibleCharacters.ToArray()[Utility.GetRandom(0, possibleCharacters.Count())];
            int x = Utility.GetRandom(100, 1200);
            int y = Utility.GetRandom(150, 420);
            _enemies.Add(AddCharacterInternal(characterToChoose.Name, x, y));
        }

        /// <summary>
        /// From the player's side the enemies are the fighters in _enemies. From an enemy's side
        /// the only enemy is the player's fighter.
        /// </summary>
        public List<Fighter> GetEnemies(Fighter fighter) {
            if (fighter.IsPlayer) {
                return _enemies.Select(p => _world.EntityManager.GetEntityByUniqueId(p).GetComponent<Fighter>()).ToList();
            }
            return new List<Fighter>() { GameManager.Get().Fighter };
        }

        public List<Fighter> GetAllies(Fighter fighter) {
            if (fighter.IsPlayer) {
                return _allies.Select(p => _world.EntityManager.GetEntityByUniqueId(p).GetComponent<Fighter>()).ToList();
            }
            // An enemy's allies are the other enemies: the asker is left out by comparing IDs.
            return _enemies.Select(p => _world.EntityManager.GetEntityByUniqueId(p).GetComponent<Fighter>()).Where(p => !p.ID.Equals(fighter.ID)).ToList();
        }

        /// <summary>
        /// Builds one non-player fighter entity from the character data. Single needs exactly one
        /// character with that name. The idle animation starts at once, flip mirrors the sprite,
        /// and the UniqueId is returned for the caller's list.
        /// </summary>
        private long AddCharacterInternal(string name, int X, int Y, bool flip = false) {
            Character choice = GameManager.Get().Data.Characters.Single(p => p.Name.Equals(name));
            AnimatedSprite sprite = _game.ArtManager.GetAnimatedSprite($"characters/{choice.CharacterAsset}/{choice.CharacterAsset}");
            sprite.Effect = flip ? Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally : Microsoft.Xna.Framework.Graphics.SpriteEffects.None;
            sprite.Play("idle");
            // Width and height are chosen separately, at 300 when the sprite's side exceeds 175
            // and at 175 otherwise. A 200x150 sprite gives a 300x175 entity.
            int width = sprite.TextureRegion.Width > 175 ? 300 : 175;
            // The Rendereable delay of 2 holds back drawing the character.
            Entity enemy = CreateEntity(Layers.BattleCharacter, X, Y, battleList, $"Battle entity {name}", width, sprite.TextureRegion.Height > 175 ? 300 : 175, 2);
            enemy.AddComponent(new DropTarget());

            // The fighter keeps the entity's int Id. Its Position is the horizontal centre of the
            // entity at its top edge: X = 20 with width 300 gives (170, Y).
            Fighter fighter = new(_game, enemy.Id, false) {
                CharacterName = name,
                CurrentColor = Color.White,
                HealthBar = new AnimatedBar() {
                    Name = name
                },
                Sprite = sprite,
                Position = new Vector2(X + (width / 2), Y)
            };
            fighter.SetStats();
            enemy.AddComponent(fighter);
            return enemy.UniqueId;
        }

        /// <summary>
        /// Opens the settings modal over the current screen and pushes that screen's type;
        /// RemoveSettingsUi saves and pops back to it.
        /// </summary>
        public void AddSettingsUi() {
            SwitchCurrentUiType(UiTypes.Settings);
            // The settings entity goes into settingsUI, so RemoveSettingsUi expires it.
            Entity settingsScreen = CreateEntity(Layers.ModalUI, 0, 0, settingsUI, "Settings");
            settingsScreen.AddComponent(UiFactory.CreateUi(_game, UiTypes.Settings, settingsScreen.Id));
        }

        /// <summary>
        /// Builds the title screen and switches input to Title. RemoveTitleUi expires both entities
        /// without touching the history.
        /// </summary>
        public void AddTitleUi() {
            SwitchCurrentUiType(UiTypes.Title);
            Entity title = CreateEntity(Layers.Background2, 0, 0, titleList, "Title UI");
            title.AddComponent(UiFactory.CreateUi(_game, UiTypes.Title, title.Id));

            Entity firstParallax = CreateEntity(Layers.Background, 0, 0, titleList, "Title parallax");
            firstParallax.AddComponent(new Parallax() {
                Name = "gui/paralax",
                Speed = _parallaxSpeed
            });
        }

        /// <summary>
        /// Adds a timed overlay. The first call re-selects the current type, which pushes it unless
        /// it already tops the stack. The case's own switch then finds it on top and pushes
        /// nothing, so RemoveVignetteUi pops back to the screen that was active. For example, with
        /// UiType Battle and Map on top, Battle is pushed once and the case sets RoundStart.
        /// </summary>
        public void AddVignetteUi(VignetteTypes vignette) {
            SwitchCurrentUiType(UiType);
            switch (vignette) {
                case VignetteTypes.RoundStart:
                    SwitchCurrentUiType(UiTypes.RoundStart);
                    Entity fullBackground = CreateEntity(Layers.Vignette, 0, 0, vignetteList, "Vignette Round start");
                    fullBackground.AddComponent(UiFactory.CreateUi(_game, UiTypes.RoundStart, fullBackground.Id));
                    // The Expired component with Delay 2 removes the round-start banner on its
                    // own, but its UniqueId stays in vignetteList until RemoveVignetteUi.
                    fullBackground.AddComponent(new Expired() {
                        Delay = 2
                    });
                    break;
                case VignetteTypes.EnemyPhase:
                    // UiType None is never pushed, and while it holds,
                    // IsControlLive(UiTypes.Battle) is false.
                    SwitchCurrentUiType(UiTypes.None);
                    Entity enemyPhaseTint = CreateEntity(Layers.ModalBackground, 0, 0, vignetteList, "Vignette enemyphase", _game.GameWidth, _game.GameHeight);
                    enemyPhaseTint.AddComponent(new NinePatch {
                        Name = "gui/panel",
                        Color = new Color(Color.Red, 50)
                    });
                    break;
                case VignetteTypes.Win:
                    SwitchCurrentUiType(UiTypes.BattleSuccess);
                    // Each enemy's Credits are added to the pending reward: two enemies worth 15
                    // and 20 add 35. This runs each time a Win vignette is built.
                    foreach (var enemy in GetEnemies(GameManager.Get().Fighter)) {
                        GameManager.Get().PlayerData.CurrentRun.CurrentCreditReward += enemy.Credits;
                    }
                    Entity resultWin = CreateEntity(Layers.Vignette, 0, 0, vignetteList, "Vignette win");
                    resultWin.AddComponent(UiFactory.CreateUi(_game, UiTypes.BattleSuccess, resultWin.Id));
                    break;
                case VignetteTypes.Lose:
                    SwitchCurrentUiType(UiTypes.BattleFailure);
                    Entity resultLose = CreateEntity(Layers.Vignette, 0, 0, vignetteList, "Vignette lose");
                    resultLose.AddComponent(UiFactory.CreateUi(_game, UiTypes.BattleFailure, resultLose.Id));
                    break;
                case VignetteTypes.VersusScreen:
                    SwitchCurrentUiType(UiTypes.None);
                    // The left half starts one screen width off the left edge and the right half
                    // one width off the right edge. Both slide to (0,0) at speed 6, wait 2.5
                    // seconds, then return to where they started.
                    Entity vignetteFightBackground = CreateEntity(Layers.Vignette, 0 - _game.GameWidth, 0, vignetteList, "Vignette versusscreen left side", _game.GameWidth, _game.GameHeight);
                    vignetteFightBackground.AddComponent(new Image() {
                        Name = "backgrounds/vs_left",
                        Color = Color.White,
                    });

                    vignetteFightBackground.AddComponent(new MovingObjectDestination() {
                        Position = new Vector2(0, 0),
                        Speed = 6,
                        WaitBeforeReturning = 2.5f,
                        ReturnToOriginalPosition = true
                    });


                    Entity vignetteFightBackground2 = CreateEntity(Layers.Vignette, _game.GameWidth, 0, vignetteList, "Vignette versusscreen ride side", _game.GameWidth, _game.GameHeight);
                    vignetteFightBackground2.AddComponent(new Image() {
                        Name = "backgrounds/vs_right",
                        Color = Color.White
                    });
                    vignetteFightBackground2.AddComponent(new MovingObjectDestination() {
                        Position = new Vector2(0, 0),
                        Speed = 6,
                        WaitBeforeReturning = 2.5f,
                        ReturnToOriginalPosition = true
                    });

                    // The VS image and every portrait use a Rendereable delay, so they appear
                    // after 1.5 seconds, and each expires after 3 seconds.
                    Entity vignetteFightMiddle = CreateEntity(Layers.Vignette2, 0, 0, vignetteList, "Vignette versusscreen vs image", _game.GameWidth, _game.GameHeight, 1.500f);
                    vignetteFightMiddle.AddComponent(new Image() {
                        Name = "backgrounds/vs",
                        Color = Color.White
                    });

                    vignetteFightMiddle.AddComponent(new Expired() {
                        Delay = 3
                    });

                    var fighters = GetEnemies(GameManager.Get().Fighter);
                    for (int i = 0; i < fighters.Count; i++) {
                        // Enemy portraits step 300 pixels right and 0.25 seconds later each: the
                        // first at x 100 after 1.5 seconds, the second at 400 after 1.75, the
                        // third at 700 after 2.0.
                        Entity enemyCharacterImage = CreateEntity(Layers.VignetterCharacters, (100 + (300 * i)), 250, vignetteList, "Vignette versusscreen chraracters", 300, 300, 1.500f + (i * 0.250f));
                        enemyCharacterImage.AddComponent(new Image() {
                            Name = $"images/{fighters[i].CharacterIcon}",
                            Color = Color.White
                        });
                        enemyCharacterImage.AddComponent(new Expired() {
                            Delay = 3
                        });
                    }


                    // The player portrait sits at x 800, is named from the run's lower-cased
                    // player type, and is flipped to face the enemies.
                    Entity playerCharacterImage = CreateEntity(Layers.VignetterCharacters, 800, 250, vignetteList, "Vignette versusscreen player", 300, 300, 1.500f);
                    playerCharacterImage.AddComponent(new Image() {
                        Name = $"images/{GameManager.Get().PlayerData.CurrentRun.PlayerType.ToString().ToLower()}",
                        Color = Color.White,
                        FlippedHorizontally = true
                    });
                    playerCharacterImage.AddComponent(new Expired() {
                        Delay = 3
                    });
                    break;
                case VignetteTypes.FadeToBlack:
                    SwitchCurrentUiType(UiTypes.None);
                    Entity fadeToBlackImage = CreateEntity(Layers.Vignette, 0, 0, vignetteList, "Vignette fadetoblack", _game.GameWidth, _game.GameHeight);
                    fadeToBlackImage.AddComponent(new Image() {
                        Name = "blank",
                        Color = new Color(Color.Black, 0)
                    });
                    // Tweens the black image's alpha from 0 to 255 over 1.5 seconds, the same
                    // length as the Wait(1.5) in TransitionToNextScene.
                    fadeToBlackImage.AddComponent(new Tweenable(TweenableTypes.FadeToBlack, 0, 255, 1.500f));
                    break;
                case VignetteTypes.FadeFromBlack:
                    SwitchCurrentUiType(UiTypes.None);
                    Entity fadeFromBlackImage = CreateEntity(Layers.Vignette, 0, 0, vignetteList, "Vignette fadefromblack", _game.GameWidth, _game.GameHeight);
                    fadeFromBlackImage.AddComponent(new Image() {
                        Name = "blank",
                        Color = new Color(Color.Black, 0)
                    });
                    // Uses the same tween type in reverse, alpha 255 to 0, to reveal the new
                    // scene.
                    fadeFromBlackImage.AddComponent(new Tweenable(TweenableTypes.FadeToBlack, 255, 0, 1.500f));
                    break;

            }
        }

        /// <summary>
        /// Looks the entity up by its int Id. If no entity is found, the null-conditional call does
        /// nothing.
        /// </summary>
        public void ExpireEntity(int entityId) {
            _world.GetEntity(entityId)?.AddComponent(new Expired());
        }

        /// <summary>
        /// Shows a red damage number at (x,y) that moves 20 pixels down over 1.5 seconds. It
        /// expires after 1.5 * BattleSpeed seconds, so in fast mode it is removed at 0.75 seconds,
        /// midway through the tween.
        /// </summary>
        public void AddDamageNumber(int amount, int x, int y) {
            Entity damageNumber = CreateEntity(Layers.BattleCharacter, x, y, battleList, "Battle numbers");
            damageNumber.AddComponent(new Label() {
                Text = amount.ToString(),
                Color = Color.Red,
                FontName = "ethno",
                FontSize = _game.RegularFontSize,
                ShowDropShadow = true
            });

            var spacialDetails = damageNumber.GetComponent<SpatialDetails>();
            damageNumber.AddComponent(new Tweenable(TweenableTypes.DamageNumbers, spacialDetails.Position, new Vector2(spacialDetails.X, spacialDetails.Y + 20), 1.500f));
            damageNumber.AddComponent(new Expired() {
                Delay = 1.5f * BattleSpeed
            });
        }

        /// <summary>
        /// The only place the per-screen lists are filled. Every entity gets a Rendereable for the
        /// layer and start delay, plus SpatialDetails. Width and height are set only when passed;
        /// otherwise SpatialDetails keeps its own defaults.
        /// </summary>
        private Entity CreateEntity(Layers layer, int x, int y, List<long> entityList, string entityName, int? width = null, int? height = null, float delay = 0) {
            Entity entity = _world.CreateEntity();
            entity.AddComponent(new Rendereable(layer) {
                Delay = delay
            });
            SpatialDetails dets = new() {
                X = x,
                Y = y,
            };
            if (width.HasValue) { dets.Width = width.Value; }
            if (height.HasValue) { dets.Height = height.Value; }

            entity.AddComponent(dets);

            entityList.Add(entity.UniqueId);
            return entity;
        }

        /// <summary>
        /// Detaches the player, enemies and allies from CardPlayedManager before expiring the
        /// battle entities. This must run while _enemies is still filled, because GetEnemies
        /// resolves fighters from it and it is cleared at the end. Unlike most Remove methods, this
        /// one leaves the UI history alone.
        /// </summary>
        public void RemoveBattleUi() {
            if (GameManager.Get().Fighter != null) {
                foreach (var enemy in GetEnemies(GameManager.Get().Fighter)) {
                    _game.CardPlayedManager.RemoveObserver(enemy);
                }

                foreach (var ally in GetAllies(GameManager.Get().Fighter)) {
                    _game.CardPlayedManager.RemoveObserver(ally);
                }

                _game.CardPlayedManager.RemoveObserver(GameManager.Get().Fighter);
            }

            foreach (long item in battleList) {
                var entity = _world.EntityManager.GetEntityByUniqueId(item);
                if (entity != null) {
                    // Logs each removed entity's components as JSON before marking it Expired.
                    Logger.Get().WriteInfo($"BATTLE Deleting {entity.UniqueId} from the world. It had {JsonConvert.SerializeObject(entity.Components)}");
                    entity.AddComponent(new Expired());
                }
            }
            battleList.Clear();

            _enemies.Clear();
        }

        /// <summary>
        /// Expires the card list modal and pops back to the screen that opened it.
        /// </summary>
        public void RemoveCardListUi() {
            foreach (long item in cardListUi) {
                var entity = _world.EntityManager.GetEntityByUniqueId(item);
                if (entity != null) {
                    Logger.Get().WriteInfo($"CARDLIST Deleting {entity.UniqueId} from the world. It had {JsonConvert.SerializeObject(entity.Components)}");
                    entity.AddComponent(new Expired());
                }
            }
            cardListUi.Clear();
            SetPreviousUiType();
        }

        public void RemoveSettingsUi() {
            // Player data is saved first, so preference changes made in settings persist even when
            // the settings entity is already gone.
            GameManager.SavePlayerData();

            foreach (long item in settingsUI) {
                var entity = _world.EntityManager.GetEntityByUniqueId(item);
                if (entity != null) {
                    Logger.Get().WriteInfo($"SETTINGS Deleting {entity.UniqueId} from the world. It had {JsonConvert.SerializeObject(entity.Components)}");
                    entity.AddComponent(new Expired());
                }
            }
            settingsUI.Clear();
            SetPreviousUiType();
        }

        /// <summary>
        /// Does not pop the history. AddExpositionUi, FightSequence and the transitions call it
        /// inside flows that set UiType themselves.
        /// </summary>
        public void RemoveTitleUi() {
            foreach (long item in titleList) {
                var entity = _world.EntityManager.GetEntityByUniqueId(item);
                if (entity != null) {
                    Logger.Get().WriteInfo($"TITLE Deleting {entity.UniqueId} from the world. It had {JsonConvert.SerializeObject(entity.Components)}");
                    entity.AddComponent(new Expired());
                }
            }
            titleList.Clear();
        }

        /// <summary>
        /// Pops the history once. AddVignetteUi's pattern leaves the active screen on top, so this
        /// returns input to that screen.
        /// </summary>
        public void RemoveVignetteUi() {
            foreach (long item in vignetteList) {
                var entity = _world.EntityManager.GetEntityByUniqueId(item);

                if (entity != null) {
                    Logger.Get().WriteInfo($"VIGNETTE Deleting {entity.UniqueId} from the world. It had {JsonConvert.SerializeObject(entity.Components)}");
                    entity.AddComponent(new Expired());
                }
            }
            vignetteList.Clear();
            SetPreviousUiType();
        }

        public void RemoveMapUi() {
            foreach (var item in mapUi) {
                var entity = _world.EntityManager.GetEntityByUniqueId(item);
                if (entity != null) {
                    Logger.Get().WriteInfo($"MAPUI Deleting {entity.UniqueId} from the world. It had {JsonConvert.SerializeObject(entity.Components)}");
                    entity.AddComponent(new Expired());
                }
            }
            mapUi.Clear();
            SetPreviousUiType();
        }

        public void RemoveCharacterSelectUi() {
            foreach (var item in characterSelectList) {
                var entity = _world.EntityManager.GetEntityByUniqueId(item);
                if (entity != null) {
                    Logger.Get().WriteInfo($"CHARACTER Deleting {entity.UniqueId} from the world. It had {JsonConvert.SerializeObject(entity.Components)}");
                    entity.AddComponent(new Expired());
                }
            }
            characterSelectList.Clear();
            SetPreviousUiType();
        }

        public void RemoveExpositionUI() {
            foreach (var item in expositionList) {
                var entity = _world.EntityManager.GetEntityByUniqueId(item);
                if (entity != null) {
                    Logger.Get().WriteInfo($"EXPOSITION Deleting {entity.UniqueId} from the world. It had {JsonConvert.SerializeObject(entity.Components)}");
                    entity.AddComponent(new Expired());
                }
            }
            expositionList.Clear();
            SetPreviousUiType();
        }

        /// <summary>
        /// Draws one card. An empty deck is refilled from the graveyard first; if both are empty no
        /// card is added, and a null popped card is skipped.
        /// </summary>
        private void AddCard() {
            var hand = GameManager.Get().Fighter.Hand;
            if (!hand.CardsInDeck.Any()) {
                hand.FillDeckFromGraveyard();
            }

            if (hand.CardsInDeck.Any()) {
                var card = hand.CardsInDeck.Pop();
                if (card != null) {
                    AddCard(card);
                }
            }
        }

        /// <summary>
        /// Puts a 120x177 card entity at the right edge, 100 pixels above the bottom, with
        /// Draggable state ReturningToParent, and lists it in battleList so RemoveBattleUi expires
        /// it.
        /// </summary>
        private void AddCard(CardDetail card) {
            Entity e = CreateEntity(Layers.BattleCard, _game.GameWidth, _game.GameHeight - 100, battleList, $"battle card: {card.Title}", 120, 177);
            e.AddComponent(card);
            e.AddComponent(new Draggable() {
                UiType = UiTypes.Battle,
                State = DragStates.ReturningToParent
            });
        }

        /// <summary>
        /// Expires every active entity carrying a CardDetail, whatever screen list it belongs to.
        /// </summary>
        public void ExpireAllCards() {
            if (_world.EntityManager.ActiveEntities.Any()) {
                foreach (var entity in _world.EntityManager.ActiveEntities.Where(p => p != null && p.HasComponent<CardDetail>())) {
                    if (entity != null) {
                        ExpireEntity(entity.Id);
                    }
                }
            }
        }

        /// <summary>
        /// A control is live only when its UiType equals the current one exactly.
        /// </summary>
        public bool IsControlLive(UiTypes uiType) {
            return UiType == uiType;
        }

        /// <summary>
        /// Clears the title and switches to Exposition, which pushes Title onto the history.
        /// </summary>
        public void AddExpositionUi() {
            RemoveTitleUi();
            SwitchCurrentUiType(UiTypes.Exposition);
            Entity firstParallax = CreateEntity(Layers.Background, 0, 0, expositionList, "Exposition parallax");
            firstParallax.AddComponent(new Parallax() {
                Name = "gui/paralax",
                Speed = _parallaxSpeed
            });


            Entity expositionScreen = CreateEntity(Layers.ModalBackground, 0, 0, expositionList, "Exposition UI");
            expositionScreen.AddComponent(UiFactory.CreateUi(_game, UiTypes.Exposition, expositionScreen.Id));
        }

        /// <summary>
        /// The parallax is created before RemoveExpositionUI runs, but it goes into
        /// characterSelectList, so that removal does not touch it. RemoveExpositionUI pops the
        /// history and the switch then pushes the popped type.
        /// </summary>
        public void AddCharacterSelectUi() {
            Entity firstParallax = CreateEntity(Layers.Background, 0, 0, characterSelectList, "Characterselect parallax");
            firstParallax.AddComponent(new Parallax() {
                Name = "gui/paralax",
                Speed = _parallaxSpeed
            });

            RemoveExpositionUI();
            SwitchCurrentUiType(UiTypes.CharacterSelect);

            Entity characterSelectScreen = CreateEntity(Layers.ModalBackground, 0, 0, characterSelectList, "Characterselect Ui");
            characterSelectScreen.AddComponent(UiFactory.CreateUi(_game, UiTypes.CharacterSelect, characterSelectScreen.Id));
        }

        /// <summary>
        /// Raises the effect volume by 10, capped at 100, and sets MasterVolume to that value times
        /// 0.01: 90 becomes 100 and then 1.0. The button sound then plays at the new level.
        /// </summary>
        public void SoundVolumeUp() {
            GameManager.Get().PlayerData.PreferenceData.SoundVolume += 10;
            if (GameManager.Get().PlayerData.PreferenceData.SoundVolume > 100) {
                GameManager.Get().PlayerData.PreferenceData.SoundVolume = 100;
            }

            SoundEffect.MasterVolume = (GameManager.Get().PlayerData.PreferenceData.SoundVolume * 0.01f);
            _game.SoundManager.GetSound("sounds/button").Play();
        }

        /// <summary>
        /// Lowers the effect volume by 10, floored at 0, so 5 becomes 0 and then MasterVolume 0.
        /// </summary>
        public void SoundVolumeDown() {
            GameManager.Get().PlayerData.PreferenceData.SoundVolume -= 10;
            if (GameManager.Get().PlayerData.PreferenceData.SoundVolume < 0) {
                GameManager.Get().PlayerData.PreferenceData.SoundVolume = 0;
            }

            SoundEffect.MasterVolume = (GameManager.Get().PlayerData.PreferenceData.SoundVolume * 0.01f);
            _game.SoundManager.GetSound("sounds/button").Play();

        }

        /// <summary>
        /// Same 10-step, 0–100 clamp for music; MediaPlayer.Volume gets the value times 0.01, so 70
        /// gives 0.7.
        /// </summary>
        private void BGMVolumeUp() {
            GameManager.Get().PlayerData.PreferenceData.BackgroundMusicVolume += 10;
            if (GameManager.Get().PlayerData.PreferenceData.BackgroundMusicVolume > 100) {
                GameManager.Get().PlayerData.PreferenceData.BackgroundMusicVolume = 100;
            }
            MediaPlayer.Volume = (GameManager.Get().PlayerData.PreferenceData.BackgroundMusicVolume * 0.01f);
        }

        private void BGMVolumeDown() {
            GameManager.Get().PlayerData.PreferenceData.BackgroundMusicVolume -= 10;
            if (GameManager.Get().PlayerData.PreferenceData.BackgroundMusicVolume < 0) {
                GameManager.Get().PlayerData.PreferenceData.BackgroundMusicVolume = 0;
            }
            MediaPlayer.Volume = (GameManager.Get().PlayerData.PreferenceData.BackgroundMusicVolume * 0.01f);
        }

        /// <summary>
        /// A dead player fighter is restored to full health and the idle animation before fading
        /// back to the title screen.
        /// </summary>
        public void StartTitle() {
            if (GameManager.Get().Fighter != null && GameManager.Get().Fighter.IsDead) {
                GameManager.Get().Fighter.CurrentHealth = GameManager.Get().Fighter.MaxHealth;
                GameManager.Get().Fighter.PlayAnimation("idle");
            }

            RemoveVignetteUi();
            CoroutineHandler.Start(TransitionToNextScene(TransitionTypes.BattleToTitle));
        }

        /// <summary>
        /// Saves before Environment.Exit(0), which ends the process without returning here.
        /// </summary>
        public void Quit() {
            GameManager.SavePlayerData();
            Environment.Exit(0);
        }

        /// <summary>
        /// Flips the IzumiMode preference; this does not save it.
        /// </summary>
        private void ToggleIzumiMode() {
            GameManager.Get().PlayerData.PreferenceData.IzumiMode = !GameManager.Get().PlayerData.PreferenceData.IzumiMode;
        }

        /// <summary>
        /// Builds the credits screen and switches input to Credits, then starts the ending music.
        /// RemoveCreditsUi expires these entities and pops the history.
        /// </summary>
        public void AddCreditsUi() {
            Entity firstParallax = CreateEntity(Layers.Background, 0, 0, creditsList, "Credits parallax");
            firstParallax.AddComponent(new Parallax() {
                Name = "gui/paralax",
                Speed = _parallaxSpeed
            });

            SwitchCurrentUiType(UiTypes.Credits);
            Entity creditsScreen = CreateEntity(Layers.ModalBackground, 0, 0, creditsList, "Credits Ui");
            creditsScreen.AddComponent(UiFactory.CreateUi(_game, UiTypes.Credits, creditsScreen.Id));
            _game.SoundManager.PlayMusic("music/ending");
        }

        public void RemoveCreditsUi() {
            foreach (long item in creditsList) {
                var entity = _world.EntityManager.GetEntityByUniqueId(item);
                if (entity != null) {
                    Logger.Get().WriteInfo($"CREDITS Deleting {entity.UniqueId} from the world. It had {JsonConvert.SerializeObject(entity.Components)}");
                    entity.AddComponent(new Expired());
                }
            }
            creditsList.Clear();
            SetPreviousUiType();
        }

        /// <summary>
        /// A dead fighter takes no turn. A living one plays its current card, then readies the next
        /// one.
        /// </summary>
        private void DoRound(Fighter fighter) {
            if (!fighter.IsDead) {
                fighter.PlayCurrentCard();
                fighter.GetNextCard();
            }
        }

        /// <summary>
        /// Prepares the next round. The player's stamina is refilled and cards are drawn up to a
        /// limit, then every fighter resets and the round counter goes up.
        /// </summary>
        private void ResetFightersForNextRound() {
            GameManager.Get().Fighter.CurrentStamina = GameManager.Get().Fighter.MaxStamina;
            var currentCardsInHand = GameManager.Get().Fighter.Hand.CardsInHand.Count();
            var cardsToGive = GameManager.Get().CardsToGiveAtStartOfRound;
            var maximumCardsInHand = GameManager.Get().MaximumCardsInHand;
            // Draws min(cardsToGive, max - current), or 0 when the hand is full. With a maximum of
            // 7 and 3 cards given per round, a hand of 5 draws 2 and a hand of 2 draws 3.
            int amountToAdd = currentCardsInHand >= maximumCardsInHand ? 0 : ((maximumCardsInHand - currentCardsInHand) > cardsToGive ? cardsToGive : maximumCardsInHand - currentCardsInHand);
            for (int i = 0; i < amountToAdd; i++) {
                AddCard();
            }
            GameManager.Get().Fighter.ResetForNextRound();
            foreach (var enemy in GetEnemies(GameManager.Get().Fighter)) {
                enemy.ResetForNextRound();
            }

            foreach (var ally in GetAllies(GameManager.Get().Fighter)) {
                ally.ResetForNextRound();
            }
            GameManager.Get().CurrentRound++;
        }

        /// <summary>
        /// Runs the staggered draw as a coroutine for the player's fighter, so the caller does not
        /// wait.
        /// </summary>
        public void AddCardsToUi(int amount) {
            CoroutineHandler.Start(AddCardToFighter(GameManager.Get().Fighter, amount));
        }

        /// <summary>
        /// Only a living player draws, one card per 0.25 seconds. For a non-player fighter the
        /// coroutine ends without drawing.
        /// </summary>
        public IEnumerator<Wait> AddCardToFighter(Fighter self, int number) {
            if (self.IsDead) {
                yield break;
            }

            if (self.IsPlayer) {
                for (int i = 0; i < number; i++) {
                    AddCard();
                    yield return new Wait(TimeSpan.FromSeconds(0.25));
                }
            }
        }

        public void EndRound() {
            CoroutineHandler.Start(Sequence());
        }

        /// <summary>
        /// All on an empty list is true, so a battle with no enemies also counts as a win. On a
        /// win, AtBattleEnd effects fire, the win count rises and the Win vignette replaces any
        /// other vignette.
        /// </summary>
        public bool CheckForWin() {
            if (GetEnemies(GameManager.Get().Fighter).All(p => p.IsDead)) {
                _game.CardPlayedManager.GetObserver(ActivationTypes.AtBattleEnd).Activate();
                GameManager.IncrementWinCount();
                RemoveVignetteUi();
                AddVignetteUi(VignetteTypes.Win);
                return true;
            }
            return false;
        }

        /// <summary>
        /// A dead player fighter raises the lose count and replaces any vignette with the Lose
        /// screen.
        /// </summary>
        public bool CheckForLose() {
            if (GameManager.Get().Fighter.IsDead) {
                GameManager.IncrementLoseCount();
                RemoveVignetteUi();
                AddVignetteUi(VignetteTypes.Lose);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Replaces any MovingObjectDestination the entity already has with the new one. The entity
        /// found by Id is used directly.
        /// </summary>
        public void AddMovingObjectDestinationToEntity(int entityId, MovingObjectDestination movingObjectDestination) {
            Entity entity = _world.GetEntity(entityId);
            if (entity.GetComponent<MovingObjectDestination>() != null) {
                entity.RemoveComponent<MovingObjectDestination>();
            }
            entity.AddComponent(movingObjectDestination);
        }

        /// <summary>
        /// Adds character to player and enemy
        /// </summary>
        private void AddCharacters(FeatureTypes? feature = null) {
            // The player entity is 200x200 at (900,300) and, like enemies, uses a Rendereable
            // delay of 2.
            Entity player = CreateEntity(Layers.BattleCharacter, 900, 300, battleList, "Player", 200, 200, 2);

            var pf = GameManager.Get().Fighter;
            var cr = GameManager.Get().PlayerData.CurrentRun;
            // A new sprite is loaded when the fighter's name does not match the run's player type
            // or it has no sprite. The new sprite is mirrored and starts idle.
            if (!pf.CharacterName.Equals(cr.PlayerType.ToString().ToLower()) || pf.Sprite == null) {
                var name = GameManager.Get().PlayerData.CurrentRun.PlayerType.ToString().ToLower();
                var animatedSprite = _game.ArtManager.GetAnimatedSprite($"characters/{name}/{name}");
                animatedSprite.Effect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
                animatedSprite.Play("idle");
                pf.Sprite = animatedSprite;
            }

            player.AddComponent(new DropTarget());
            // The shared GameManager fighter becomes this entity's component. SetId replaces its
            // earlier id with the new entity's Id, and SetStats runs after that.
            pf.Position = new Vector2(900, 300);
            player.AddComponent(pf);
            player.AddComponent(new Player());

            pf.SetId(player.Id);
            pf.SetStats();

            #region Enemies

            // With no feature, regular enemies are placed at x 20, 320, 620. The loop bound calls
            // GetRandom again on every pass, so the count depends on each fresh draw: draws of 3
            // and then 1 stop after one enemy.
            if (feature == null) {
                var possibleCharacters = GameManager.Get().Data.Characters.Where(p => p.CharacterType == CharacterTypes.Regular);
                for (int i = 0; i < Utility.GetRandom(1, 4); i++) {
                    var characterToChoose = possibleCharacters.ToArray()[Utility.GetRandom(0, possibleCharacters.Count())];
                    _enemies.Add(AddCharacterInternal(characterToChoose.Name, 20 + (i * 300), 300));
                }
            } else {
                // Midboss, Sensei and Boss map to their character types. Any other feature, such
                // as Grunt passed explicitly, keeps Regular. Exactly one enemy is placed at
                // (320,300).
                var characterType = CharacterTypes.Regular;

                if (feature != null) {
                    switch (feature.Value) {
                        case FeatureTypes.Midboss:
                            characterType = CharacterTypes.MidBoss;
                            break;
                        case FeatureTypes.Sensei:
                            characterType = CharacterTypes.Sensei;
                            break;
                        case FeatureTypes.Boss:
                            characterType = CharacterTypes.Boss;
                            break;
                    }
                }
                var possibleCharacters = GameManager.Get().Data.Characters.Where(p => p.CharacterType == characterType);
                var characterToChoose = possibleCharacters.ToArray()[Utility.GetRandom(0, possibleCharacters.Count())];
                _enemies.Add(AddCharacterInternal(characterToChoose.Name, 320, 300));
            }


            #endregion
        }

        /// <summary>
        /// Runs the battle setup as a coroutine, so the versus screen and HUD appear over the
        /// following seconds.
        /// </summary>
        public void StartBattle(FeatureTypes? feature = null) {
            CoroutineHandler.Start(FightSequence(feature));
        }

        /// <summary>
        /// Restarts the current fight through RestartFightSequence, without building new characters
        /// or a new HUD.
        /// </summary>
        public void RestartBattle() {
            CoroutineHandler.Start(RestartFightSequence());
        }

        /// <summary>
        /// Finishes the card-turn records, fades to black for 1.5 seconds, swaps scenes while the
        /// screen is black, then fades back in for 1.5 seconds. The vignettes leave UiType at None,
        /// so the final switch is what returns input to the new screen.
        /// </summary>
        public IEnumerator<Wait> TransitionToNextScene(TransitionTypes transitionType) {
            _game.CardPlayedManager.WriteBattleTurns();
            _game.CardPlayedManager.ResetHandlers();
            AddVignetteUi(VignetteTypes.FadeToBlack);
            yield return new Wait(1.5);

            switch (transitionType) {
                case TransitionTypes.BattleToTitle:
                    RemoveBattleUi();
                    // RemoveSettingsUi saves player data and pops the history even when no
                    // settings screen is open.
                    RemoveSettingsUi();
                    RemoveTitleUi();
                    AddTitleUi();
                    break;
                case TransitionTypes.GameOver:
                    RemoveBattleUi();
                    RemoveSettingsUi();
                    AddGameOverUi();
                    break;
            }


            // The fade-to-black image is cleared before the fade-from-black is added, so only one
            // overlay covers the screen.
            RemoveVignetteUi();
            AddVignetteUi(VignetteTypes.FadeFromBlack);
            yield return new Wait(1.5);

            switch (transitionType) {
                case TransitionTypes.BattleToTitle:
                    SwitchCurrentUiType(UiTypes.Title);
                    break;
                case TransitionTypes.GameOver:
                    SwitchCurrentUiType(UiTypes.GameOver);
                    break;
            }

            yield return new Wait(TimeSpan.Zero);
        }

        /// <summary>
        /// Shows the versus screen, then restores the player, enemies and allies to full health and
        /// resets the player for battle. The entities of the current battle are reused, and the
        /// battle state returns after two waits of 2 * BattleSpeed.
        /// </summary>
        public IEnumerator<Wait> RestartFightSequence() {
            RemoveVignetteUi();
            AddVignetteUi(VignetteTypes.VersusScreen);
            yield return new Wait(2 * BattleSpeed);

            var playerFighter = GameManager.Get().Fighter;
            var playerRun = GameManager.Get().PlayerData.CurrentRun;
            playerFighter.CurrentHealth = playerFighter.MaxHealth;
            playerRun.PlayerHealth = playerFighter.MaxHealth;
            playerFighter.ResetPlayerForBattle();
            foreach (var enemy in GetEnemies(playerFighter)) {
                enemy.CurrentHealth = enemy.MaxHealth;
            }

            foreach (var ally in GetAllies(playerFighter)) {
                ally.CurrentHealth = ally.MaxHealth;
            }

            RemoveTitleUi();
            yield return new Wait(2 * BattleSpeed);

            RemoveVignetteUi();
            SwitchCurrentUiType(UiTypes.Battle);
            GameManager.Get().PlayerData.CurrentRun.IsInBattle = true;
            yield return new Wait(TimeSpan.Zero);
        }

        public IEnumerator<Wait> FightSequence(FeatureTypes? feature = null) {
            // Characters must exist before the versus screen, because the versus screen lists the
            // enemies through GetEnemies.
            AddCharacters(feature);
            AddVignetteUi(VignetteTypes.VersusScreen);
            yield return new Wait(2 * BattleSpeed);

            // The HUD is built behind the versus screen. Title entities left from an earlier
            // screen are cleared at the same time.
            AddBattleElements();
            RemoveTitleUi();
            yield return new Wait(2 * BattleSpeed);

            // About 4 seconds after the start (2 in fast mode) the overlay goes, input returns to
            // Battle and the run is marked as in battle.
            RemoveVignetteUi();
            SwitchCurrentUiType(UiTypes.Battle);
            GameManager.Get().PlayerData.CurrentRun.IsInBattle = true;
            yield return new Wait(TimeSpan.Zero);
        }

        /// <summary>
        /// The enemy phase: end-of-round effects, one turn per living enemy 2 * BattleSpeed seconds
        /// apart, stopping as soon as either side wins, then, while no side has won, start-of-round
        /// effects and the reset.
        /// </summary>
        public IEnumerator<Wait> Sequence() {
            // End-of-round effects fire before the red enemy-phase tint appears and before any
            // enemy acts.
            _game.CardPlayedManager.GetObserver(ActivationTypes.AtRoundEnd).Activate();
            AddVignetteUi(VignetteTypes.EnemyPhase);
            foreach (var enemy in GetEnemies(GameManager.Get().Fighter)) {
                // The check runs before each enemy, so the turns stop once the battle is decided;
                // the ChangeStat that decided it has already counted the result and shown its
                // screen.
                if (!enemy.IsDead && !GameManager.Get().Fighter.IsDead) {
                    DoRound(enemy);
                    yield return new Wait(2 * BattleSpeed);
                }
            }
            // When the battle was decided during the enemy turns, the coroutine stops here. The
            // EnemyPhase tint stays in place and AtRoundStart does not fire.
            if (GameManager.Get().Fighter.IsDead || GetEnemies(GameManager.Get().Fighter).All(p => p.IsDead)) {
                yield break;
            }
            _game.CardPlayedManager.GetObserver(ActivationTypes.AtRoundStart).Activate();
            // Start-of-round effects run before the reset and the card draw.
            ResetFightersForNextRound();

            // Win and loss are checked again after the start-of-round effects and the reset. When
            // neither holds, the RoundStart banner shows for 2 * BattleSpeed seconds.
            if (!CheckForWin() && !CheckForLose()) {
                RemoveVignetteUi();
                AddVignetteUi(VignetteTypes.RoundStart);
                yield return new Wait(2 * BattleSpeed);

                RemoveVignetteUi();
                SwitchCurrentUiType(UiTypes.Battle);
                // A third check runs after the banner. The battle turn is then recorded under the
                // round number that ResetFightersForNextRound already incremented.
                CheckForWin();
                CheckForLose();
                _game.CardPlayedManager.CreateBattleTurn(GameManager.Get().CurrentRound);
                yield return new Wait(TimeSpan.Zero);
            }
        }

        /// <summary>
        /// Shows the round-start banner for 2 * BattleSpeed seconds and removes it, which pops the
        /// UI history back.
        /// </summary>
        public IEnumerator<Wait> ShowRoundStartVignette() {
            AddVignetteUi(VignetteTypes.RoundStart);
            yield return new Wait(2 * BattleSpeed);
            RemoveVignetteUi();
            yield return new Wait(TimeSpan.Zero);
        }

        /// <summary>
        /// After a fixed 0.8-second delay, not scaled by BattleSpeed, the effect is applied to the
        /// fighter. Effect types not listed change nothing, but win and loss are still checked.
        /// </summary>
        public IEnumerator<Wait> ChangeStat(int amount, EffectTypes effect, Fighter fighter) {
            yield return new Wait(0.8);
            switch (effect) {
                case EffectTypes.Attack:
                    fighter.ChangeHealth(amount);
                    break;
                case EffectTypes.Block:
                    fighter.ChangeBlock(amount);
                    break;
                case EffectTypes.Dodge:
                    fighter.ChangeDodge(amount);
                    break;
                case EffectTypes.Strength:
                    fighter.ChangeStrength(amount);
                    break;
                case EffectTypes.SuperBar:
                    fighter.ChangeSuperBar(amount);
                    break;
                case EffectTypes.Stamina:
                    fighter.ChangeStamina(amount);
                    break;
                case EffectTypes.Burning:
                case EffectTypes.Bleeding:
                    fighter.AddStatus(effect, amount);
                    break;
                case EffectTypes.Stun:
                    // Stun takes away all remaining stamina by passing the negative current value:
                    // 4 stamina gives ChangeStamina(-4).
                    fighter.ChangeStamina(-fighter.CurrentStamina);
                    break;
            }
            // Each effect can end the battle, so both win and loss are checked afterwards; a true
            // result adds the Win or Lose vignette.
            CheckForWin(); CheckForLose();
            yield return new Wait(TimeSpan.Zero);
        }

        /// <summary>
        /// Serializes the whole world to JSON in a file named with the UTC time down to the second,
        /// so dumps taken in different seconds get different names.
        /// </summary>
        public void PrintEntities() {
            var contents = JsonConvert.SerializeObject(_world);
            File.WriteAllText($"C:\\temp\\world_{DateTime.UtcNow:dd_MM_yyyy-HH_mm_ss}.json", contents);
        }

        /// <summary>
        /// UiType has just been set to Shop, so the factory builds the shop UI.
        /// </summary>
        public void AddShopUi() {
            SwitchCurrentUiType(UiTypes.Shop);
            Entity shopScreen = CreateEntity(Layers.ModalBackground, 0, 0, shopList, "Shop UI");
            shopScreen.AddComponent(UiFactory.CreateUi(_game, UiType, shopScreen.Id));
        }

        public void RemoveShopUi() {
            foreach (long item in shopList) {
                var entity = _world.EntityManager.GetEntityByUniqueId(item);
                if (entity != null) {
                    Logger.Get().WriteInfo($"SHOP Deleting {entity.UniqueId} from the world. It had {JsonConvert.SerializeObject(entity.Components)}");
                    entity.AddComponent(new Expired());
                }
            }
            shopList.Clear();
            SetPreviousUiType();
        }

        /// <summary>
        /// Builds the story screen. Event and Sensei stations both open it from GoToStation.
        /// </summary>
        public void AddStoryUi() {
            SwitchCurrentUiType(UiTypes.Story);
            Entity storyScreen = CreateEntity(Layers.ModalBackground, 0, 0, storyList, "Story UI");
            storyScreen.AddComponent(UiFactory.CreateUi(_game, UiType, storyScreen.Id));
        }

        public void RemoveStoryUi() {
            foreach (long item in storyList) {
                var entity = _world.EntityManager.GetEntityByUniqueId(item);
                if (entity != null) {
                    Logger.Get().WriteInfo($"STORY Deleting {entity.UniqueId} from the world. It had {JsonConvert.SerializeObject(entity.Components)}");
                    entity.AddComponent(new Expired());
                }
            }
            storyList.Clear();
            SetPreviousUiType();
        }

        /// <summary>
        /// The quest UI goes on ModalBackground2, a different layer from the shop and story
        /// screens.
        /// </summary>
        public void AddQuestUi() {
            SwitchCurrentUiType(UiTypes.Quest);
            Entity questScreen = CreateEntity(Layers.ModalBackground2, 0, 0, questList, "Quest ModalBackground");
            questScreen.AddComponent(UiFactory.CreateUi(_game, UiType, questScreen.Id));
        }

        public void RemoveQuestUi() {
            foreach (long item in questList) {
                var entity = _world.EntityManager.GetEntityByUniqueId(item);
                if (entity != null) {
                    Logger.Get().WriteInfo($"QUEST Deleting {entity.UniqueId} from the world. It had {JsonConvert.SerializeObject(entity.Components)}");
                    entity.AddComponent(new Expired());
                }
            }
            questList.Clear();
            SetPreviousUiType();
        }

        /// <summary>
        /// Resets a Ui component to None first, then deletes the entity at once instead of marking
        /// it Expired.
        /// </summary>
        public void DestroyEntity(Entity entity) {
            if (entity.HasComponent<Ui>()) {
                entity.GetComponent<Ui>().SetUi(UiTypes.None);
            }

            _world.DeleteEntity(entity);
        }

        /// <summary>
        /// Sets the UI to the previous type, does not add it to the stack again
        /// </summary>
        public void SetPreviousUiType() {
            // With an empty history, UiType is left as it is.
            if (_previousUiTypes.Count > 0) {
                UiType = _previousUiTypes.Pop();
            }
        }

        /// <summary>
        /// Changes current UiTypes, Adds the UiTye to the stack. Does not add to list and does not add Null
        /// </summary>
        /// <param name="uiType"></param>
        public void SwitchCurrentUiType(UiTypes uiType) {
            // The None check is on the new type, so the current type is pushed even when it is
            // None. Pushing is skipped when the current type already tops the stack. For example,
            // with UiType Map and Battle on top, switching to CardList pushes Map, and
            // RemoveCardListUi later pops back to Map.
            if (uiType != UiTypes.None) {
                if (_previousUiTypes.Count == 0) {
                    _previousUiTypes.Push(UiType);
                } else if (_previousUiTypes.Peek() != UiType) {
                    _previousUiTypes.Push(UiType);
                }
            }
            UiType = uiType;
        }

        public void AddQuitConfirmationUi() {
            // A second request while the dialog is open returns early, so only one quit dialog
            // exists at a time.
            if (UiType == UiTypes.Quit) {
                return;
            }

            SwitchCurrentUiType(UiTypes.Quit);
            // The dialog is recorded in questList, so RemoveQuestUi expires it.
            Entity quitConfirmation = CreateEntity(Layers.ModalBackground2, 0, 0, questList, "Quit Confirmation Ui");
            quitConfirmation.AddComponent(UiFactory.CreateUi(_game, UiTypes.Quit, quitConfirmation.Id));
        }

        /// <summary>
        /// Clears any vignette, such as the Lose screen, then runs the fade transition to the
        /// game-over screen.
        /// </summary>
        public void StartGameOver() {
            RemoveVignetteUi();
            CoroutineHandler.Start(TransitionToNextScene(TransitionTypes.GameOver));
        }

        /// <summary>
        /// Builds the game-over screen and its parallax background. RemoveGameOverUi expires both
        /// and pops the history.
        /// </summary>
        public void AddGameOverUi() {
            SwitchCurrentUiType(UiTypes.GameOver);
            Entity gameoverBackground = CreateEntity(Layers.Background2, 0, 0, gameOverList, "Gameover UI");
            gameoverBackground.AddComponent(UiFactory.CreateUi(_game, UiType, gameoverBackground.Id));

            Entity firstParallax = CreateEntity(Layers.Background, 0, 0, gameOverList, "Gameover parallax");
            firstParallax.AddComponent(new Parallax() {
                Name = "gui/paralax",
                Speed = _parallaxSpeed
            });
        }

        public void RemoveGameOverUi() {
            foreach (long item in gameOverList) {
                var entity = _world.EntityManager.GetEntityByUniqueId(item);
                if (entity != null) {
                    Logger.Get().WriteInfo($"GAMEOVER Deleting {entity.UniqueId} from the world. It had {JsonConvert.SerializeObject(entity.Components)}");
                    entity.AddComponent(new Expired());
                }
            }
            gameOverList.Clear();
            SetPreviousUiType();
        }

        /// <summary>
        /// Opened by GoToStation when the station costs more than the run's credits.
        /// </summary>
        public void AddTravelDeniedModalUi() {
            SwitchCurrentUiType(UiTypes.TravelDenied);
            Entity travelDeniedModal = CreateEntity(Layers.ModalUI3, 0, 0, travelDeniedList, "TravelDenied");
            travelDeniedModal.AddComponent(UiFactory.CreateUi(_game, UiType, travelDeniedModal.Id));
        }

        public void RemoveTravelDeniedModalUi() {
            foreach (long item in travelDeniedList) {
                var entity = _world.EntityManager.GetEntityByUniqueId(item);
                if (entity != null) {
                    Logger.Get().WriteInfo($"TRAVEL Deleting {entity.UniqueId} from the world. It had {JsonConvert.SerializeObject(entity.Components)}");
                    entity.AddComponent(new Expired());
                }
            }
            travelDeniedList.Clear();
            SetPreviousUiType();
        }

        /// <summary>
        /// Shows a button for leaving the player's current stance. Its image name comes from the
        /// stance title with spaces made underscores, so "Tiger Form" gives
        /// "card_Tiger_Form_playable".
        /// </summary>
        public void AddRemoveStanceButton() {
            var playerFighter = GameManager.Get().Fighter;
            Entity exitStanceButton = CreateEntity(Layers.BattleCharacter, 1200, 350, battleList, "Battle Exit stance", 124, 87);
            var exitStanceImage = $"card_{playerFighter.CurrentStance.Title.Replace(" ", "_")}_playable";
            exitStanceButton.AddComponent(new Button {
                ButtonAction = () => {
                    // The stance card goes back on top of the deck, so it is the next card AddCard
                    // pops. The stance is cleared, effects lasting until a stance switch are
                    // removed, and the button expires itself.
                    playerFighter.Hand.CardsInDeck.Push(playerFighter.CurrentStance);
                    playerFighter.CurrentStance = null;
                    playerFighter.RemoveEffects(DurationTypes.SwitchStance);
                    ExpireEntity(exitStanceButton.Id);
                },
                ButtonImage = exitStanceImage,
                ButtonType = ButtonTypes.Image,
                Color = Color.SlateGray,
                UiType = UiTypes.Battle
            });
        }
    }
}
