/*
 * Builds and runs the game's menu, shop, quest, story and battle-result screens on an MLEM UI
 * system that each instance owns. The constructor sets up a shared style and registers a
 * full-screen root panel. It then wires the shared button callbacks and calls SetUi, which picks
 * one builder for the requested screen type and fills the root panel with that screen's elements.
 * Most button handlers change state on the game manager singleton and ask the entity manager to
 * expire this entity and add the next screen, so moving between screens usually means replacing
 * this object rather than rebuilding it. Update enables the UI system only while the entity
 * manager's current screen type matches this instance's UiType, and it drives the credits
 * auto-scroll.
 */
using Artemis.Interface;
using Station = Decked.Lib.Components.Station;
using Decked.Lib.Enums;
using Decked.Lib.GameObjects;
using Decked.Lib.Misc;
using Decked.Lib.Quests;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MLEM.Extended.Font;
using MLEM.Textures;
using MLEM.Ui;
using MLEM.Ui.Elements;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Decked.Lib.Core.UserInterface
{
    /// <summary>
    /// Holds one screen, tied to the entity id passed in; handlers use that id to expire their own
    /// entity when leaving the screen. Each instance adds its own UiSystem to the game's
    /// components, so several instances can exist at once, and Update decides which one reacts to
    /// input.
    /// </summary>
    public class Ui : IComponent
    {
        /// <summary>
        /// Full-screen container that every builder fills. SetNone empties it, so it is reused when
        /// the same instance builds another screen.
        /// </summary>
        readonly Panel _root;
        /// <summary>
        /// Style handed to the UI system at construction; its textures, font and tooltip width
        /// become the defaults for elements that don't set their own.
        /// </summary>
        readonly DeckedStyle _genericStyle;
        readonly IDecked _decked;
        readonly UiSystem _uiSystem;
        /// <summary>
        /// Press handlers shared by several builders. InitializedEventHandlers assigns them, and
        /// that must happen before SetUi runs, because builders copy these fields into OnPressed
        /// when they create buttons.
        /// </summary>
        Element.GenericCallback Title;
        Element.GenericCallback StartBattle;
        Element.GenericCallback Options;
        Element.GenericCallback Credits;
        Element.GenericCallback Quit;
        Element.GenericCallback Shop;
        Element.GenericCallback Story;
        Element.GenericCallback TryAgain;
        Element.GenericCallback QuitBattle;
        Element.GenericCallback ShowMapUi;
        Element.GenericCallback Map;
        Element.GenericCallback AddChatToLog;
        Element.GenericCallback Quests;
        Element.GenericCallback Exposition;
        Element.GenericCallback CharacterSelect;
        Element.GenericCallback Continue;
        /// <summary>
        /// Three sizes of the same font face: 128 for the title, 24 for body text and 64 for
        /// banners.
        /// </summary>
        readonly GenericStashFont _titleFont;
        readonly GenericStashFont _regularFont;
        readonly GenericStashFont _largeFont;
        /// <summary>
        /// Entity this UI belongs to; most exit paths pass it to ExpireEntity so the entity manager
        /// drops this screen.
        /// </summary>
        readonly int _entityId;
        /// <summary>
        /// Flips on every ChatDialog call to alternate which side a chat line is drawn on.
        /// </summary>
        bool alternate;
        /// <summary>
        /// Scrolling log created by SetStoryUi; AddChatToLog appends to it, so it is only usable
        /// after the story screen has been built.
        /// </summary>
        Panel chatGroup;
        /// <summary>
        /// Screen this instance was built for; Update compares it with the entity manager's current
        /// type to decide whether this UI is live.
        /// </summary>
        public UiTypes UiType;
        /// <summary>
        /// Mirrors _uiSystem.Enabled so EnableUi and DisableUi only write to the system when the
        /// state actually changes.
        /// </summary>
        bool _enabled = true;
        /// <summary>
        /// Assigned only by SetCreditsUi; Update scrolls it every frame while UiType is Credits.
        /// </summary>
        Panel creditsPanel;

        /// <summary>
        /// Fixed component name reported through the component interface.
        /// </summary>
        public string Moniker => "Ui";
        /// <summary>
        /// The style is built first because the UiSystem takes it at construction. The root is
        /// registered next, then the remaining fonts are loaded and the callbacks wired, and the
        /// requested screen is built last.
        /// </summary>
        public Ui(IDecked decked, UiTypes uiType, int entityId)
        {
            _decked = decked;
            _entityId = entityId;
            _genericStyle = new DeckedStyle(_decked.SpriteBatch);
            _genericStyle.TextScale = 1f;
            // Panels default to the "clear" texture, so only panels that set their own Texture
            // show a frame.
            _genericStyle.PanelTexture = new NinePatch(_decked.ArtManager.GetTexture("clear"), 15);
            _genericStyle.ScrollBarBackground = new NinePatch(_decked.ArtManager.GetTexture("gui/buttonDisabled_small"), 5);
            _genericStyle.ScrollBarScrollerTexture = new NinePatch(_decked.ArtManager.GetTexture("gui/panel_small"), 5);
            // The regular font is both the style's default and the font ChatDialog measures chat
            // text with.
            _genericStyle.Font = _regularFont = _decked.ArtManager.GetFont(name: "ethno", size: 24);
            _genericStyle.CheckboxTexture = new NinePatch(_decked.ArtManager.GetTexture("gui/checkBoxUnchecked"), 15);
            _genericStyle.CheckboxCheckmark = new TextureRegion(_decked.ArtManager.GetTexture("gui/close"));
            _genericStyle.ButtonTexture = new NinePatch(_decked.ArtManager.GetTexture("gui/buttonUp"), 15);
            _genericStyle.ButtonHoveredTexture = new NinePatch(_decked.ArtManager.GetTexture("gui/buttonOver"), 15);
            _genericStyle.ButtonDownTexture = new NinePatch(_decked.ArtManager.GetTexture("gui/buttonDown"), 15);
            _genericStyle.TooltipTextWidth = 400;
            // The UI system is added to the game's component list so the game updates it; drawing
            // is done separately through Draw.
            _uiSystem = new UiSystem(decked.Game, _genericStyle, null, true);
            _uiSystem.Controls.Input.InvertPressBehavior = true;
            _decked.Game.Components.Add(_uiSystem);
            // The root covers the whole game area and does not scroll; screens that need scrolling
            // add their own panels.
            _root = new Panel(Anchor.Center, new Vector2(_decked.GameWidth, _decked.GameHeight), Vector2.Zero, false, false, true);
            _uiSystem.Add("root", _root);

            _titleFont = _decked.ArtManager.GetFont(name: "ethno", size: 128);
            _largeFont = _decked.ArtManager.GetFont(name: "ethno", size: 64);
            // Must run before SetUi: the builders read the callback fields when creating buttons,
            // so unassigned fields would leave those buttons with no handler.
            InitializedEventHandlers();
            SetUi(uiType);
        }

        /// <summary>
        /// Assigns each shared callback once. Most of them leave the current screen by expiring
        /// this entity and asking the entity manager for the next one; SetNone then drops the old
        /// elements so none remain in the root.
        /// </summary>
        void InitializedEventHandlers()
        {

            // Rebuilds the title inside this same instance rather than creating a new entity, so
            // UiType keeps whatever screen type this instance was created with.
            Title += (Element e) => { SetNone(); SetTitleUi(); };
            // Start goes to the story exposition first; character selection follows from there.
            StartBattle += (Element e) => { _decked.EntityManager.AddExpositionUi(); _decked.EntityManager.ExpireEntity(_entityId); SetNone(); };
            // Options and Credits ignore presses unless this instance is the entity manager's
            // current screen, so a title screen that is no longer in front cannot open another
            // overlay.
            Options += (Element e) => { if (_decked.EntityManager.UiType != UiType) return; _decked.EntityManager.AddSettingsUi(); };
            Credits += (Element e) => { if (_decked.EntityManager.UiType != UiType) return; _decked.EntityManager.AddCreditsUi(); };
            // Quit only opens a confirmation screen; this entity stays alive underneath it.
            Quit += (Element e) => { _decked.EntityManager.AddQuitConfirmationUi(); };
            // Story, Shop and Quests all replace this screen: expire this entity, clear its
            // elements, then add the target screen.
            Story += (Element e) => { _decked.EntityManager.ExpireEntity(_entityId); SetNone(); _decked.EntityManager.AddStoryUi(); };
            Shop += (Element e) => { _decked.EntityManager.ExpireEntity(_entityId); SetNone(); _decked.EntityManager.AddShopUi(); };
            Quests += (Element e) => { _decked.EntityManager.ExpireEntity(_entityId); SetNone(); _decked.EntityManager.AddQuestUi(); };
            // Leaving the shop, story or victory screen clears the battle flag, removes any battle
            // UI and opens the existing map (false means not a new map) before this entity is
            // expired.
            ShowMapUi += (Element e) => { Singleton<GameManager>.Get().PlayerData.CurrentRun.IsInBattle = false; _decked.EntityManager.RemoveBattleUi(); _decked.EntityManager.AddMapUi(false); _decked.EntityManager.ExpireEntity(_entityId); SetNone(); };
            // Restarts the current battle without touching IsInBattle, since the player stays in
            // the fight.
            TryAgain += (Element e) => { _decked.EntityManager.RestartBattle(); _decked.EntityManager.ExpireEntity(_entityId); };
            // Giving up clears the battle flag and hands control to the game-over flow.
            QuitBattle += (Element e) => { Singleton<GameManager>.Get().PlayerData.CurrentRun.IsInBattle = false; _decked.EntityManager.StartGameOver(); _decked.EntityManager.ExpireEntity(_entityId); SetNone(); };

            Map += (Element e) => _decked.EntityManager.AddMapUi(false);
            // Builds one chat line from five random entries of the RoundStarterStrings list,
            // joined with no separator. It then pushes the scroll value past the bar's maximum by
            // the new entry's height plus 300 so the view moves to the newest line. Only valid on
            // the story screen, where chatGroup exists.
            AddChatToLog += (Element e) => { chatGroup.AddChild(ChatDialog(string.Format("{0}{1}{2}{3}{4}", Utility.GetRandomListEntry("RoundStarterStrings"), Utility.GetRandomListEntry("RoundStarterStrings"), Utility.GetRandomListEntry("RoundStarterStrings"), Utility.GetRandomListEntry("RoundStarterStrings"), Utility.GetRandomListEntry("RoundStarterStrings")))); chatGroup.ScrollBar.CurrentValue = chatGroup.ScrollBar.MaxValue + chatGroup.GetLowestChild().Size.Y + 300; };
            // Exposition and CharacterSelect clear the root before expiring, the reverse order of
            // Story, Shop and Quests; both end with the next screen added.
            Exposition += (Element e) => { SetNone(); _decked.EntityManager.ExpireEntity(_entityId); _decked.EntityManager.AddExpositionUi(); };
            CharacterSelect += (Element e) => { SetNone(); _decked.EntityManager.ExpireEntity(_entityId); _decked.EntityManager.AddCharacterSelectUi(); };
            // Resuming a saved run from the title fires the trinkets registered for the "map"
            // trigger, clears the battle flag and opens the existing map.
            Continue += (Element e) => { SetNone(); Singleton<GameManager>.Get().PlayerData.CurrentRun.ActivateTrinkets("map"); Singleton<GameManager>.Get().PlayerData.CurrentRun.IsInBattle = false; _decked.EntityManager.ExpireEntity(_entityId); _decked.EntityManager.AddMapUi(false); };
        }

        /// <summary>
        /// Draws this instance's UI system with the game's shared sprite batch whenever it is
        /// called, whatever screen is current.
        /// </summary>
        public void Draw(GameTime gameTime)
        {
            _uiSystem.Draw(gameTime, _decked.SpriteBatch);
        }
        /// <summary>
        /// Records the screen type and dispatches to its builder; any type without a case clears
        /// the root instead. Some builders call SetNone first, while the others add to whatever the
        /// root already holds, which is empty on the constructor's call.
        /// </summary>
        public void SetUi(UiTypes uiType)
        {
            UiType = uiType;
            switch (uiType)
            {
                case UiTypes.Title:
                    
                    SetTitleUi();
                    break;

                case UiTypes.Credits:
                    SetCreditsUi();
                    break;

                case UiTypes.Settings:
                    SetSettings();
                    break;

                case UiTypes.Story:
                    SetStoryUi();
                    break;

                case UiTypes.Shop:
                    SetShopUi();
                    break;

                case UiTypes.BattleFailure:
                    SetBattleFailureUi();
                    break;

                case UiTypes.BattleSuccess:
                    SetBattleSuccessUi();
                    break;

                case UiTypes.RoundStart:
                    SetRoundStartUi();
                    break;

                case UiTypes.Exposition:
                    SetExpositionUi();
                    break;

                case UiTypes.CharacterSelect:
                    SetCharacterSelectUi();
                    break;

                case UiTypes.Quest:
                    SetQuestUi();
                    break;

                case UiTypes.Quit:
                    SetQuitConfirmation();
                    break;
                case UiTypes.GameOver:
                    SetGameOverUi();
                    break;
                case UiTypes.TravelDenied:
                    SetTravelDeniedModalUi();
                    break;
                default:
                    SetNone();
                    break;
            }
        }
        /// <summary>
        /// Small modal with a random message from the TravelDenied list. Its button asks the entity
        /// manager to remove the modal rather than expiring this entity directly.
        /// </summary>
        void SetTravelDeniedModalUi()
        {
            // The 300-pixel vertical offset pushes the box down from where auto-centring would
            // place it.
            Panel alert = _root.AddChild(new Panel(Anchor.AutoCenter, new Vector2(450, 200), new Vector2(0, 300))
            {
                Texture = new NinePatch(_decked.ArtManager.GetTexture("gui/glassPanel2"), 15),
                DrawColor = Color.Black,
                StepPerScroll=0.5f
            });
            alert.AddChild(new VerticalSpace(40));
            alert.AddChild(new Paragraph(Anchor.AutoCenter, 400, $"<s> {Utility.GetRandomListEntry("TravelDenied")}</s>", true));
            alert.AddChild(new VerticalSpace(40));
            // The button label is a random entry from the Acknowledgements list, so it differs
            // between showings.
            alert.AddChild(new Button(anchor: Anchor.AutoCenter, size: new Vector2(150, 50), Utility.GetRandomListEntry("Acknowledgements"))
            {
                OnPressed = (element) => { _decked.EntityManager.RemoveTravelDeniedModalUi(); },
                NormalColor = Color.SlateGray
            });
        }
        /// <summary>
        /// Scrollable panel holding the credits text. Update scrolls it automatically, and both
        /// Update and the close button end the screen by expiring this entity and restoring the
        /// previous UI type.
        /// </summary>
        void SetCreditsUi()
        {
            // The fifth argument turns on scroll overflow, which gives the panel the ScrollBar
            // that Update drives.
            creditsPanel = new Panel(
                Anchor.TopCenter,
                new Vector2(_decked.GameWidth - 50, _decked.GameHeight - 50),
                Vector2.Zero,
                false,
                true,
                true)
            {
                Texture = new NinePatch(_decked.ArtManager.GetTexture("gui/glasspanel"), 15)
            };
            // Credits text comes from the game manager and is wrapped at 1200 pixels.
            creditsPanel.AddChild(new Paragraph(Anchor.AutoCenter, (1200), Singleton<GameManager>.Get().Credits));
            _root.AddChild(creditsPanel);
            // The close button has no text. The close icon below is a separate element with the
            // same anchor and size, added after the button so it is drawn over it; most screens
            // use the same button-plus-icon pairing.
            _root.AddChild(new Button(Anchor.TopRight, new Vector2(60, 60), null, null)
            {
                OnPressed = (element) => { _decked.EntityManager.ExpireEntity(_entityId); _decked.EntityManager.SetPreviousUiType(); },
                NormalColor = Color.SlateGray
            });
            _root.AddChild(new Image(
                Anchor.TopRight,
                new Vector2(60, 60),
                new TextureRegion(_decked.ArtManager.GetTexture("gui/close")),
                false));
        }

        /// <summary>
        /// End-of-run summary; its only button calls ReturnToTitle, which ends the run before going
        /// back to the title.
        /// </summary>
        void SetGameOverUi()
        {
            Panel gameOverPanel = new Panel(
                Anchor.Center,
                new Vector2(_decked.GameWidth - 50, _decked.GameHeight - 50),
                new Vector2(25, 25),
                false,
                false,
                true)
            {
                Texture = new NinePatch(_decked.ArtManager.GetTexture("gui/glasspanel"), 15)
            };
            // Heading in the 64-size font, followed by the figures from GetGameOverSummary.
            gameOverPanel.AddChild(new Paragraph(Anchor.Center, (1200), "GAME OVER!")
            {
                RegularFont = _largeFont
            });
            gameOverPanel.AddChild(new VerticalSpace(40));
            // The figures come from the current run at the moment this screen is built.
            gameOverPanel.AddChild(new Paragraph(Anchor.Center, (1200), GetGameOverSummary()));
            gameOverPanel.AddChild(new VerticalSpace(40));
            gameOverPanel.AddChild(
                new Button(
                    Anchor.CenterRight,
                    new Vector2(400, 75),
                    "We await your return, Warrior...")
                {
                    OnPressed = ReturnToTitle,
                    NormalColor = Color.SlateGray
                });
            _root.AddChild(gameOverPanel);
        }
        /// <summary>
        /// Formats six run figures, one per line. The completed-quest count reads each quest's
        /// Completed flag, which the quest screen's detail view recomputes whenever a quest is
        /// opened there.
        /// </summary>
        string GetGameOverSummary()
        {
            return string.Format("Credit's Accrued: {0}\n" +
                                 "Total Cards: {1}\n" +
                                 "Total Trinkets: {2} \n" +
                                 "Total Enemies defeated: {3} \n" +
                                 "Total Stations visited: {4} \n" +
                                 "Total Quests Completed: {5}",
                                 Singleton<GameManager>.Get().PlayerData.CurrentRun.Credits,
                                 Singleton<GameManager>.Get().PlayerData.CurrentRun.PlayerHand.AllCards.Count,
                                 Singleton<GameManager>.Get().PlayerData.CurrentRun.PlayerTrinkets.Count,
                                 Singleton<GameManager>.Get().PlayerData.CurrentRun.DefeatedEnemies.Count,
                                 Singleton<GameManager>.Get().PlayerData.CurrentRun.VisitedStations.Count,
                                 Singleton<GameManager>.Get().PlayerData.CurrentRun.Quests.Where(p => p.Completed).Count());
        }
        /// <summary>
        /// Confirmation overlay made of a dimming image, a panel at 80% of the root, a close button
        /// and a Yes button.
        /// </summary>
        void SetQuitConfirmation()
        {
            
            // Vector2.One is a relative size in MLEM, so the image covers the whole root. The
            // texture region spans the full game area, and the colour draws it black at alpha 200
            // of 255 to dim the screen behind.
            _root.AddChild(new Image(
                Anchor.TopRight,
                Vector2.One,
                new TextureRegion(_decked.ArtManager.GetTexture("blank"),
                new Rectangle(0, 0, _decked.GameWidth, _decked.GameHeight)),
                false)
            {
                Color = new Color(Color.Black, 200)
            });
            // Sizes of 0.8 are fractions of the parent, giving a panel at 80% of the root in each
            // direction.
            Panel confirmationPanel = _root.AddChild(new Panel(Anchor.Center, new Vector2(0.8f, 0.8f), Vector2.Zero, false, false, true)
            {
                Texture = new NinePatch(_decked.ArtManager.GetTexture("gui/glasspanel"), 15)
            });
            confirmationPanel.AddChild(new Button(
                Anchor.TopRight,
                new Vector2(60, 60),
                null,
                null)
            {
                OnPressed = (element) => { _decked.EntityManager.SetPreviousUiType(); _decked.EntityManager.ExpireEntity(_entityId); },
                NormalColor = Color.SlateGray
            }
            );
            confirmationPanel.AddChild(new Image(
                Anchor.TopRight,
                new Vector2(60, 60),
                new TextureRegion(_decked.ArtManager.GetTexture("gui/close")),
                false));
           
            confirmationPanel.AddChild(new Paragraph(Anchor.AutoCenter, 300, "<c Blue>Really Quit?</c>", true));
            confirmationPanel.AddChild(new Button(
                Anchor.Center,
                new Vector2(100, 60),
                "Yes")
            {   OnPressed = (element) => { GameManager.SavePlayerData();
                                           System.Environment.Exit(0); },
                NormalColor = Color.SlateGray
            });
        }
        /// <summary>
        /// Settings overlay. Each toggle changes the preference data in memory; the close button
        /// saves it and restores the previous screen.
        /// </summary>
        void SetSettings()
        {
            _root.AddChild(new Image(
    Anchor.Center,
    Vector2.One,
    new TextureRegion(_decked.ArtManager.GetTexture("blank"),
    new Rectangle(0, 0, _decked.GameWidth, _decked.GameHeight)),
    false)
            {
                Color = new Color(Color.Black, 200)
            });
            Panel settingsPanel = _root.AddChild(new Panel(Anchor.Center, new Vector2(0.8f, 0.8f), Vector2.Zero, false, false, true)
            {
                Texture = new NinePatch(_decked.ArtManager.GetTexture("gui/glasspanel"), 15),
                StepPerScroll = 0.5f
            });
            // The close button here sits at the bottom centre and uses the pressed-button texture,
            // with the close icon drawn over it.
            settingsPanel.AddChild(new DeckedButton(
                Anchor.BottomCenter,
                new Vector2(60, 60),
                null,
                null,
                new NinePatch(_decked.ArtManager.GetTexture("gui/buttondown"), 15))
            {
                OnPressed = (element) => { GameManager.SavePlayerData(); _decked.EntityManager.SetPreviousUiType(); _decked.EntityManager.ExpireEntity(_entityId); },
                NormalColor = Color.SlateGray
            }
            );
            settingsPanel.AddChild(new Image(
                Anchor.BottomCenter,
                new Vector2(60, 60),
                new TextureRegion(_decked.ArtManager.GetTexture("gui/close")),
                false));
            // Flips the stored flag, then sets Checked from the stored value, so the checkbox ends
            // up showing what is held in the preferences rather than its own toggled state.
            settingsPanel.AddChild(new Checkbox(
    Anchor.AutoLeft,
    new Vector2(60, 60),
    "<c Red>Izumi</c> Mode")
            {
                Checked = Singleton<GameManager>.Get().PlayerData.PreferenceData.IzumiMode,
                OnPressed = (element) => { Singleton<GameManager>.Get().PlayerData.PreferenceData.IzumiMode = !Singleton<GameManager>.Get().PlayerData.PreferenceData.IzumiMode; ((Checkbox)element).Checked = Singleton<GameManager>.Get().PlayerData.PreferenceData.IzumiMode; }
            });
            settingsPanel.AddChild(new VerticalSpace(40));
            // Created before the arrow buttons so their handlers can capture it, but added to the
            // panel only after both of them.
            Paragraph soundVolumeDisplay = new Paragraph(Anchor.CenterRight, 1, $"Sound volume: {Singleton<GameManager>.Get().PlayerData.PreferenceData.SoundVolume}", true);
           
            settingsPanel.AddChild(new Button(Anchor.AutoLeft, new Vector2(60, 60),
                                             "<",
                                             null)
            {
                OnPressed = (element) => {
                    // Volume changes go through the entity manager; the label is then refreshed
                    // from the stored preference value.
                    _decked.EntityManager.SoundVolumeDown();
                    soundVolumeDisplay.Text = $"Sound Volume: {Singleton<GameManager>.Get().PlayerData.PreferenceData.SoundVolume}";
                }
            });

            settingsPanel.AddChild(new Button(Anchor.CenterRight, new Vector2(60, 60),
    ">",
    null)
            {
                OnPressed = (element) => { _decked.EntityManager.SoundVolumeUp();
                    soundVolumeDisplay.Text = $"Sound Volume: {Singleton<GameManager>.Get().PlayerData.PreferenceData.SoundVolume}";
                }
            });
            settingsPanel.AddChild(soundVolumeDisplay);
            settingsPanel.AddChild(new VerticalSpace(40));

            // Same flip-then-mirror pattern as the checkbox above, for the fast battle preference.
            settingsPanel.AddChild(new Checkbox(
Anchor.AutoLeft,
new Vector2(60, 60),
"Fast Battle Mode")
            {
                Checked = Singleton<GameManager>.Get().PlayerData.PreferenceData.FastBattleMode,
                OnPressed = (element) => { Singleton<GameManager>.Get().PlayerData.PreferenceData.FastBattleMode = !Singleton<GameManager>.Get().PlayerData.PreferenceData.FastBattleMode; ((Checkbox)element).Checked = Singleton<GameManager>.Get().PlayerData.PreferenceData.FastBattleMode; }
            });
            // Abandoning a run is offered only when settings were opened from a screen other than
            // the title.
            if(_decked.EntityManager.PreviousUiType != UiTypes.Title) {
                settingsPanel.AddChild(new VerticalSpace(40));
                settingsPanel.AddChild(new Button(Anchor.AutoLeft, new Vector2(150,75),
                    "Abandon Run.")
                {
                    OnPressed = (element) => { 
                        // Marking the run as not started removes the title's Continue button; the
                        // data is saved before the title flow starts.
                        Singleton<GameManager>.Get().PlayerData.CurrentRun.RunStarted = false;
                        GameManager.SavePlayerData(); 
                        _decked.EntityManager.StartTitle();
                        _decked.EntityManager.SetPreviousUiType(); 
                        _decked.EntityManager.ExpireEntity(_entityId); },
                    NormalColor = Color.SlateGray
                });
            }
            settingsPanel.AddChild(new VerticalSpace(40));
            // Two-step reset: the first press only adds a red confirmation button to the panel.
            settingsPanel.AddChild(new Button(Anchor.AutoLeft, new Vector2(300, 75),
                "Clear UserData.")
            {
                OnPressed = (element) => {
                    settingsPanel.AddChild(new VerticalSpace(40));
                    settingsPanel.AddChild(new Button(Anchor.CenterRight, new Vector2(300, 75), "Really clear UserData?")
                    {
                    OnPressed = (element2) => {
                            // Replaces all player data with a fresh object and saves it, then
                            // starts the title and expires this settings entity.
                            Singleton<GameManager>.Get().PlayerData = new PlayerData();
                            GameManager.SavePlayerData();
                            _decked.EntityManager.StartTitle();
                            _decked.EntityManager.ExpireEntity(_entityId); },
                    NormalColor = Color.Red
                        }
                    );
                },
                NormalColor = Color.Red
            });
            
        }
        /// <summary>
        /// Quest screen. When the run has no quest list, or an empty one, it generates quests. It
        /// then lists each quest on the left and shows the selected quest's steps on the right.
        /// </summary>
        void SetQuestUi()
        {
            // A null list is replaced before anything reads from it. An empty list also triggers
            // generation, so when no event station exists the list stays empty and generation is
            // tried again on the next visit.
            if (Singleton<GameManager>.Get().PlayerData.CurrentRun.Quests == null || Singleton<GameManager>.Get().PlayerData.CurrentRun.Quests.Count()==0)
            {
                Singleton<GameManager>.Get().PlayerData.CurrentRun.Quests = new List<Quest>();
                int numberOfQuests = Utility.GetRandom(3, 10);
                // Candidates are the stations, across all subways, whose features include an
                // event; the same station can be picked for several quests.
                List<Station> candidates = Singleton<GameManager>.Get().PlayerData.CurrentRun.Map.Subways.SelectMany(p => p.Stations.Where(q=>q.Features.Contains(FeatureTypes.Event))).ToList();

                if (candidates.Any())
                {
                    for (int i = 0; i < numberOfQuests; i++)
                    {
                        var candidate = candidates[Utility.GetRandom(0, candidates.Count)];

                        // Each quest first registers a giver at the chosen station, then asks the
                        // quest engine for a quest under that same giver name.
                        Singleton<GameManager>.Get().AddQuestGiver(new QuestGiver
                        {
                            StationName = candidate.RealName,
                            Name = "Pablo"
                        });
                        
                        Quest quest = Singleton<QuestEngine>.Get().GenerateQuest("Pablo");
                        Singleton<GameManager>.Get().PlayerData.CurrentRun.Quests.Add(quest);
                    }
                }
            }
            _root.AddChild(new Image(
                   Anchor.TopRight,
                   Vector2.One,
                   new TextureRegion(_decked.ArtManager.GetTexture("blank"),
                   new Rectangle(0, 0, _decked.GameWidth, _decked.GameHeight)),
                   false)
            {
                Color = new Color(Color.Black, 200)
            });
            // Two panels, each 30% by 70% of the root: the list on the left, pushed 250 pixels in,
            // and the details panel flowing inline after it with a 50-pixel gap.
            Panel questMenu = _root.AddChild(
                new Panel(
                Anchor.CenterLeft,
                new Vector2(0.3f, 0.7f),
                new Vector2(250, 0),
                false,
                false,
                true)
            {
                Texture = new NinePatch(_decked.ArtManager.GetTexture("gui/panel"), 15),
                StepPerScroll = 0.5f
            });
            Panel questDetails = _root.AddChild(
                new Panel(
                Anchor.AutoInline,
                new Vector2(0.3f, 0.7f),
                new Vector2(50, 0),
                false,
                false,
                true)
            {
                Texture = new NinePatch(_decked.ArtManager.GetTexture("gui/panel"), 15),
                StepPerScroll = 0.5f
            });

            // Heading text is drawn black because these panels use the plain panel texture rather
            // than the glass one.
            questMenu.AddChild(new Paragraph(
                Anchor.TopLeft,
                _decked.GameWidth / 2,
                "Quests:")
            { TextColor = Color.Black }
            );
                    foreach (var quest in Singleton<GameManager>.Get().PlayerData.CurrentRun.Quests)
                    {
                        // Each quest row is a panel whose height follows its children; its press
                        // handler rebuilds the details panel for that quest.
                        questMenu.AddChild(
                    new Panel(
                        Anchor.AutoLeft,
                        new Vector2(1, 1),
                        Vector2.Zero,
                        true,
                        false,
                        true)
                    {
                        Texture = new NinePatch(_decked.ArtManager.GetTexture("gui/glasspanel"), 15),
                        OnPressed = (e) =>
                        {
                            // Details are cleared first so choosing another quest replaces the
                            // view instead of appending to it.
                            questDetails.RemoveChildren();
                            questDetails.AddChild(new Paragraph(Anchor.TopLeft, _decked.GameWidth / 2, "Details:") { TextColor = Color.Black });
                            Panel stepsPanel = questDetails.AddChild(
                                new Panel(
                                    Anchor.AutoLeft,
                                    new Vector2(1, 1),
                                    Vector2.Zero,
                                    true,
                                    false,
                                    true)
                            {
                                Texture = new NinePatch(_decked.ArtManager.GetTexture("gui/glasspanel"), 15),
                            });
                            // One checkbox icon and one label per step, ticked when the step is
                            // satisfied.
                            foreach (QuestStep step in quest.QuestSteps) {
                                stepsPanel.AddChild(new Image(
                                        Anchor.AutoLeft,
                                        new Vector2(20, 20),
                                        new TextureRegion(_decked.ArtManager.GetTexture($"gui/{(step.IsStatisfied ? "checkBoxChecked" : "checkBoxUnchecked")}"))));
                                stepsPanel.AddChild(new Paragraph(
                                                        Anchor.AutoInline,
                                                        _decked.GameWidth / 4,
                                                        $" {step.ToString()}")
                                { TextColor = Color.Black });
                            }
                            // Completion is recomputed from the steps each time the details are
                            // shown and stored on the quest. A quest with no steps counts as
                            // completed, because All is true for an empty sequence.
                            quest.Completed = quest.QuestSteps.All(p => p.IsStatisfied);
                            // The steps panel is tinted green when complete and red otherwise; the
                            // reward line below reads "Got" or "Get" to match.
                            stepsPanel.DrawColor = quest.Completed ? Color.Green : Color.Red;
                            stepsPanel.AddChild(new Image(
                                    Anchor.AutoLeft,
                                    new Vector2(20, 20),
                                    new TextureRegion(_decked.ArtManager.GetTexture($"gui/{(quest.Completed ? "checkBoxChecked" : "checkBoxUnchecked")}"))));
                            stepsPanel.AddChild(new Paragraph(
                                                    Anchor.AutoInline,
                                                    _decked.GameWidth / 4,
                                                    $" Reward: {(quest.Completed ? " Got" : " Get")} {quest.QuestRewardValue}")
                            { TextColor = Color.Black });
                        }
                    }).AddChild(new Paragraph(
                        Anchor.AutoInline,
                        600,
                        quest.ToString())
                    { TextColor = Color.Black }
                    );
                // Spacer between quest rows in the list.
                questMenu.AddChild(new VerticalSpace(20));
            }
            // Closing expires this entity, restores the previous screen type and clears the root.
            _root.AddChild(new Button(Anchor.TopRight, new Vector2(60, 60), null, null)
            {
                OnPressed = (element) => { _decked.EntityManager.ExpireEntity(_entityId); _decked.EntityManager.SetPreviousUiType(); SetNone(); },
                NormalColor = Color.SlateGray
            }
            );
            _root.AddChild(new Image(
                Anchor.TopRight,
                new Vector2(60, 60),
                new TextureRegion(_decked.ArtManager.GetTexture("gui/close")),
                false));


        }
        /// <summary>
        /// Character selection. Unlocked characters are shown in a row; pressing one highlights it,
        /// fills a confirmation bar and shows that character's starting trinkets and cards. The
        /// three bottom panels are created once here and attached to the root only on the first
        /// selection.
        /// </summary>
        void SetCharacterSelectUi()
        {
            Panel confirmPanel = new Panel(Anchor.BottomCenter, new Vector2(_decked.GameWidth, 100), Vector2.Zero, false, false, true)
            {
                Texture = new NinePatch(_decked.ArtManager.GetTexture("gui/glasspanel"), 15)
            };
            // The bottom panels share the BottomCenter anchor and are separated by vertical
            // offsets: confirmation at 0, cards raised by 200 pixels and trinkets by 300.
            Panel trinketsGroup = new Panel(Anchor.BottomCenter, new Vector2(_decked.GameWidth, 100), new Vector2(0, 300), false, false, true);
            Panel cardsGroup = new Panel(Anchor.BottomCenter, new Vector2(_decked.GameWidth, 100), new Vector2(0, 200),false, false, true);
            // Heading and a 100-pixel gap come before the character row.
            _root.AddChild(new Paragraph(Anchor.TopCenter, _decked.GameWidth / 4, "Select a character:"));

            _root.AddChild(new VerticalSpace(100));

            Group charactersGroup = _root.AddChild(new Group(
                Anchor.AutoCenter,
                new Vector2(_decked.GameWidth, 200),
                true));

            // Iterates a copy of the unlocked types. The first type anchors CenterLeft with a
            // 375-pixel offset, and the rest flow inline after it.
            foreach (PlayerTypes character in Singleton<GameManager>.Get().PlayerData.UnlockedPlayerTypes.ToArray())
            {
                Element characterPanel = charactersGroup.AddChild(new Panel(
                    character == Singleton<GameManager>.Get().PlayerData.UnlockedPlayerTypes.First()? Anchor.CenterLeft: Anchor.AutoInline,
                    new Vector2(200, 200),
                    character == Singleton<GameManager>.Get().PlayerData.UnlockedPlayerTypes.First()? new Vector2(375, 0):Vector2.Zero,
                    false,
                    false,
                    true)
                {
                    Texture = new NinePatch(_decked.ArtManager.GetTexture("gui/glasspanel"), 15),

                    OnPressed = (element) =>
                    {
                        ((Panel)element).DrawColor = Color.Green;
                        // Only Panel siblings are reset to white, which skips the spacer groups
                        // placed between character panels.
                        element.GetSiblings().Where(p => p is Panel).ToList().ForEach(s => { ((Panel)s).DrawColor = Color.White; });

                        // The Contains checks keep the bottom panels from being added again on
                        // later selections; their contents are cleared and rebuilt each time.
                        if (!_root.GetChildren().Contains(confirmPanel))
                        {
                            _root.AddChild(confirmPanel);
                        }
                        confirmPanel.RemoveChildren();

                        // Matches the character record by the enum's name; Single throws if no
                        // record, or more than one record, has that name.
                        Character selectedCharacter =
                        Singleton<GameManager>.Get().Data.Characters.Single(p => p.Name.Equals(character.ToString()));
                        // The confirmation text is the character's description followed by a
                        // question naming the type.
                        confirmPanel.AddChild(new Paragraph(Anchor.CenterLeft, _decked.GameWidth * 0.8f, $"{selectedCharacter.Description}. Start as {character}?"));
                    confirmPanel.AddChild(new Button(Anchor.CenterRight, new Vector2(100, 60), "GO!")
                    {
                        OnPressed = (yesButton) =>
                            {
                                // The new run is created before this UI is torn down and the map
                                // is opened as a new map.
                                Singleton<GameManager>.Get().CreateNewRun(_decked, character, 0);
                                SetNone();
                                _decked.EntityManager.ExpireEntity(_entityId);
                                _decked.EntityManager.RemoveCharacterSelectUi();
                                _decked.EntityManager.AddMapUi(newMap: true);
                            },
                            NormalColor = Color.SlateGray
                        }
                        );
                        // Trinket and card rows are attached on first use, like the confirmation
                        // bar, then emptied and refilled for the chosen character.
                        if (!_root.GetChildren().Contains(trinketsGroup))
                        {
                            _root.AddChild(trinketsGroup);

                        }
                        if (!_root.GetChildren().Contains(cardsGroup))
                        {
                            _root.AddChild(cardsGroup);
                           
                        }
                        trinketsGroup.RemoveChildren();

                        foreach(Trinket trinket in selectedCharacter.CharacterTrinkets.Select(p=>p.Trinket))
                        {
                            
                            // The tooltip lists name, description and one line per effect.
                            // Positive values are green with a plus sign, so a value of 3 shows
                            // "+3"; zero and negative values are red and keep their own sign.
                            string tooltipText =
                                $"<u>{trinket.Name}</u>\n" +
                                $"{trinket.Description}\n" +
                                $"{string.Join("\n", trinket.TrinketEffects.Select(p => p.Effect.Value > 0 ? $"<c Green>{p.Effect.EffectType} +{p.Effect.Value}</c>" : $"<c Red>{p.Effect.EffectType} {p.Effect.Value}</c>"))}";
                            // Trinket buttons can't be pressed or selected; they exist to show the
                            // tooltip and hold the icon image.
                            trinketsGroup.AddChild(new Button(
                                Anchor.AutoInline,
                                new Vector2(75, 75),
                                null,
                                tooltipText)
                            {
                                CanBePressed = false,
                                CanBeSelected = false,
                                NormalColor = new Color(Color.Black, 120)
                            })
                            .AddChild(new Image(Anchor.AutoInline,
                                                new Vector2(75, 75),
                                                new TextureRegion(_decked.ArtManager.GetTexture($"images/{trinket.Icon.ToString().ToLower()}"))));

                        }


                        cardsGroup.RemoveChildren();
                        // Starting cards are grouped by title so duplicates show once. A pile of 3
                        // gets one image followed by an "x3" label, while a single card gets no
                        // label.
                        foreach (var characterPile in selectedCharacter.CharacterCards
                            .Where(p => p.IsStartingCard == true)
                            .GroupBy(p => p.Card.Title))
                        {
                            // The image uses the first card data entry with the pile's title;
                            // First throws if none matches.
                            Card startingCard = Singleton<GameManager>.Get().Data.Cards.First(p => p.Title.Equals(characterPile.Key));
                            // The top-left 240 by 354 region of the card texture is drawn at half
                            // size, 120 by 177.
                            cardsGroup.AddChild(new Image(
                                Anchor.AutoInline,
                                new Vector2(120, 177),
                                new TextureRegion(_decked.ArtManager.GetCard(startingCard.Title, true), 0, 0, 240, 354)));
                            if (characterPile.Count() > 1)
                            {
                                cardsGroup.AddChild(
                                    new Paragraph(
                                        Anchor.AutoInline,
                                     60,
                                    $"x{characterPile.Count()}")
                                );

                            }
                        }
                    }
                });

                // Portrait texture name is the lower-cased character type; the panel then shows
                // the type's name under it.
                characterPanel.AddChild(new Image(
                                            Anchor.AutoCenter,
                                            new Vector2(750, 125),
                                            new TextureRegion(
                                                _decked.ArtManager.GetTexture(
                                                 $"images/{character.ToString().ToLower()}"))));

                characterPanel.AddChild(new VerticalSpace(30));
                characterPanel.AddChild(new Paragraph(Anchor.AutoLeft, _decked.GameWidth, $"{character.ToString()}"));

                // A 20 by 20 spacer group between character panels, excluded from the highlight
                // reset above.
                charactersGroup.AddChild(new Group(
                    Anchor.AutoInline,
                    new Vector2(20, 20),
                    true));

            }
        }
        /// <summary>
        /// Turns this instance's UI system off; the _enabled check means the per-frame calls from
        /// Update only write when the state changes.
        /// </summary>
        public void DisableUi()
        {
            if (_enabled)
            {
                _uiSystem.Enabled = false;
                _enabled = false;
                
            }
        }

        /// <summary>
        /// Counterpart of DisableUi, again writing only on a change.
        /// </summary>
        public void EnableUi()
        {
            if (!_enabled)
            {
                _uiSystem.Enabled = true;
                _enabled = true;
            }
        }

        /// <summary>
        /// Runs every frame. Only the instance whose UiType matches the entity manager's current
        /// screen has its UI system enabled.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            if (UiType == _decked.EntityManager.UiType)
            {
                EnableUi();
            }
            else
            {
                DisableUi();
            }
            // The credits screen scrolls itself. SetCreditsUi must have run first, since
            // creditsPanel is only assigned there.
            if(UiType == UiTypes.Credits)
            {
                // Scrolling continues until the value passes the bar's maximum plus one screen
                // height. At 90 units per second and 60 frames per second that is 1.5 units a
                // frame. Once past that point the screen closes itself by expiring this entity and
                // restoring the previous screen type.
                if (creditsPanel.ScrollBar.CurrentValue < (creditsPanel.ScrollBar.MaxValue + _decked.GameHeight))
                {
                    creditsPanel.ScrollBar.CurrentValue += (float)gameTime.ElapsedGameTime.TotalSeconds * 90;
                }
                else { 
                    _decked.EntityManager.ExpireEntity(_entityId);
                    _decked.EntityManager.SetPreviousUiType();
                 }
            }
        }
        /// <summary>
        /// Removes everything from the root; the Any check skips the call when the root is already
        /// empty.
        /// </summary>
        void SetNone()
        {
            if (_root.GetChildren().Any())
                _root.RemoveChildren();
        }

        /// <summary>
        /// Title screen. The Continue button appears only when a current run exists and has been
        /// started; the other buttons use the shared callbacks.
        /// </summary>
        void SetTitleUi()
        {
            _root.AddChild(new VerticalSpace(25));
            _root.AddChild(new Paragraph(Anchor.Center, 1, "DECKED", true)
            {
                TextScale = 1,
                RegularFont = _titleFont,
                TextColor = Color.Black
            });
            _root.AddChild(new VerticalSpace(100));
            // The Start button's default label is replaced with a black paragraph.
            _root.AddChild(new Button(Anchor.Center, new Vector2(150, 60),
                "Start")
            {
                OnPressed = StartBattle,
                Text = new Paragraph(Anchor.Center, 1, "Start", true) { TextColor = Color.Black },
                NormalColor = Color.SlateGray
            });

            _root.AddChild(new VerticalSpace(25));
            // A 600-pixel-wide footer holds Options on the left, Continue in the centre when
            // present, and Credits on the right.
            Group footerActions = new Group(Anchor.Center, new Vector2(600, 60), true);
            footerActions.AddChild(new Button(Anchor.CenterLeft, new Vector2(150, 60),
                "Options")
            {
                OnPressed = Options,
                PositionOffset = new Vector2(0, 1),
                NormalColor = Color.SlateGray
            });

            // The null check comes first so RunStarted is only read when a run exists.
            if (Singleton<GameManager>.Get().PlayerData.CurrentRun != null && Singleton<GameManager>.Get().PlayerData.CurrentRun.RunStarted == true)
            {
                footerActions.AddChild(new Button(Anchor.Center, new Vector2(150, 60),
                    "Continue")
                {
                    OnPressed = Continue,
                    PositionOffset = new Vector2(0, 1),
                    NormalColor = Color.SlateGray
                });
            }

            footerActions.AddChild(new Button(Anchor.CenterRight, new Vector2(150, 60),
                "Credits")
            {
                OnPressed = Credits,
                PositionOffset = new Vector2(0, 1),
                NormalColor = Color.SlateGray
            });
            _root.AddChild(footerActions);
            _root.AddChild(new VerticalSpace(25));
            _root.AddChild(new Button(Anchor.CenterRight, new Vector2(150, 60),
                "Quit")
            {
                OnPressed = Quit,
                PositionOffset = new Vector2(0, 1),
                NormalColor = Color.SlateGray
            });
            _root.AddChild(new VerticalSpace(25));
            // Version line in small, half-transparent text at the bottom of the root.
            _root.AddChild(new Paragraph(Anchor.BottomCenter, 1, $"<s>Version: {VersionInfo.GetAppVersion()}</s>", true) { TextScale = 0.75f, TextColor = new Color(Color.White, 128) });
        }
        /// <summary>
        /// Clears the root first, then shows the opening story. Continue leads to character
        /// selection, and Back rebuilds the title inside this instance.
        /// </summary>
        void SetExpositionUi()
        {
            SetNone();
            string storyline = "\"Stainless City,\" The city that always weeps. Crime and corruption have been a way of life since it was founded one hundred and fifty-seven years ago. There is no underworld for the city <c Red><s>is</s></c> the underworld. Your bae's been taken and now you've got to get them back. ";
            _root.AddChild(new VerticalSpace(75));
            // The story text is wrapped 100 pixels narrower than the game width.
            _root.AddChild(new Paragraph(Anchor.AutoCenter, _decked.GameWidth - 100, storyline));
            _root.AddChild(new VerticalSpace(50));
            _root.AddChild(new Button(Anchor.BottomRight, new Vector2(300, 50),
                "Continue")
            {
                OnPressed = CharacterSelect,
                NormalColor = Color.SlateGray
            });
            _root.AddChild(new Button(Anchor.BottomLeft, new Vector2(300, 50),
    "Back")
            {
                OnPressed = Title,
                NormalColor = Color.SlateGray
            });
           
            
        }


        /// <summary>
        /// Shop screen: a credits bar on top and two scrolling columns of cards and trinkets, with
        /// a Buy button on every row.
        /// </summary>
        void SetShopUi()
        {
            // Card textures are stored for this exact set before any card image is built.
            ShopChoices shopChoices = Singleton<GameManager>.Get().GetShopChoices();

            _decked.StoreCardTextures(shopChoices.CardsForSale.ToHashSet(), playable: true);

            // The credits label lives in this panel so the Buy handlers can update it after a
            // purchase.
            Panel playerInfoPanel = new Panel(
                Anchor.Center,
                new Vector2(_decked.GameWidth - 50, 130),
                Vector2.Zero,
                false,
                false,
                true)
            {
                Texture = new NinePatch(_decked.ArtManager.GetTexture("gui/panel"), 15),

            };
            Group playerCreditsGroup = new Group(
                Anchor.AutoCenter,
                new Vector2(_decked.GameWidth - 50, 130),
                false);
            Paragraph playerCredits = playerInfoPanel.AddChild(
                new Paragraph(
                    Anchor.TopLeft,
                    400,
                    $"Credits: ${Singleton<GameManager>.Get().PlayerData.CurrentRun.Credits}")
            { TextColor = Color.DarkSlateGray }
                );
            // The shop's close button uses ShowMapUi, so leaving the shop returns to the existing
            // map.
            playerInfoPanel.AddChild(
                new Button(
                    Anchor.TopRight,
                    new Vector2(60, 60),
                    null,
                    null)
            {
                OnPressed = ShowMapUi,
                NormalColor = Color.SlateGray
            }
                );
            playerInfoPanel.AddChild(new Image(
                Anchor.TopRight,
                new Vector2(60, 60),
                new TextureRegion(_decked.ArtManager.GetTexture("gui/close")),
                false));
            // Each column takes half the width less 40 pixels and the height less 160, scrolls on
            // overflow and moves 50 units per scroll step.
            Panel cardPanel = new Panel(Anchor.BottomLeft,
                new Vector2(_decked.GameWidth / 2 - 40, _decked.GameHeight - 160),
                Vector2.Zero,
                false,
                true,
                true)
            {
                Texture = new NinePatch(_decked.ArtManager.GetTexture("gui/glasspanel"), 15),
                StepPerScroll = 50
            };
            Panel trinketPanel = new Panel(Anchor.BottomRight,
                new Vector2(_decked.GameWidth / 2 - 40, _decked.GameHeight - 160),
                Vector2.Zero,
                false,
                true,
                true)
            {
                Texture = new NinePatch(_decked.ArtManager.GetTexture("gui/glasspanel"), 15),
                StepPerScroll = 50
            };
            Group shopGroup = new Group(Anchor.BottomCenter, new Vector2(_decked.GameWidth - 50, _decked.GameHeight - 50), false);
            cardPanel.AddChild(new Paragraph(
                    Anchor.AutoLeft,
                    400,
                    "Cards")
                );
                foreach (CardDetail card in shopChoices.CardsForSale)
                {
                cardPanel.AddChild(new VerticalSpace(20));
                // Each row lays its text, image, spacer and button out inline, left to right.
                Panel cardRow = new Panel(Anchor.AutoLeft, new Vector2(600, 250), Vector2.Zero, true, false, false)
                    {
                        Texture = new NinePatch(_decked.ArtManager.GetTexture("gui/panel"), 15),
                        DrawColor = new Color(Color.Gray, 120)
                    };
                        cardRow
                        .AddChild(new Paragraph(Anchor.AutoInline, 300,
                                        $"{card.Title}, {card.Description}, ${card.Cost}"));
                        // The card texture's top-left 240 by 354 region is shown at 120 by 177.
                        cardRow.AddChild(new Image(Anchor.AutoInline,
                                              new Vector2(120, 177),
                                              new TextureRegion(_decked.ArtManager.GetCard(card.Title, true), 0, 0, 240, 354)));

                        cardRow.AddChild(new Group(Anchor.AutoInline, new Vector2(50, 50), true));
                        cardRow.AddChild(
                        new Button(
                            Anchor.AutoInline,
                            new Vector2(100, 50),
                            "Buy")
                        {
                            OnPressed = (element) =>
                            {
                                Button buy = (Button)element;
                                // A purchase needs credits at least equal to the cost. For
                                // example, 50 credits and a cost of 30 leaves 20; the button is
                                // disabled, the card is added to the run's deck and the data is
                                // saved.
                                if (Singleton<GameManager>.Get().PlayerData.CurrentRun.Credits >= card.Cost)
                                {
                                    buy.IsDisabled = true;
                                    buy.Text.Text = "Sold!";
                                    Singleton<GameManager>.Get().PlayerData.CurrentRun.Credits -= card.Cost;
                                    Singleton<GameManager>.Get().PlayerData.CurrentRun.PlayerHand.AllCards.Add(card);
                                    GameManager.SavePlayerData();
                                    playerCredits.Text = $"Credits: ${Singleton<GameManager>.Get().PlayerData.CurrentRun.Credits}";
                                }
                                else
                                {
                                    // With too few credits only the label changes; the button
                                    // stays enabled.
                                    buy.Text.Text = "Can't";
                                }
                            },
                            NormalColor = Color.SlateGray

                        }
                    );
                    cardPanel.AddChild(cardRow);
                }
               
            trinketPanel.AddChild(new Paragraph(
                    Anchor.AutoLeft,
                    400,
                    "Trinkets")
                );

            foreach (Trinket trinket in shopChoices.TrinketsForSale)
            {
                trinketPanel.AddChild(new VerticalSpace(20));
                Panel trinketRow = new Panel(
                    Anchor.AutoLeft,
                     new Vector2(600, 250),
                     Vector2.Zero,
                    true,
                    false,
                    false)
                {
                    Texture = new NinePatch(_decked.ArtManager.GetTexture("gui/panel"), 15),
                    DrawColor = new Color(Color.Gray, 120)
                };
                // The trinket price is rolled once per row when the shop is built. The handler
                // captures the same value, so the price shown and the amount charged match.
                int cost = Utility.GetRandom(1, 100);
                trinketRow.AddChild(new Paragraph(Anchor.AutoInline, 300,
                                $"{trinket.Name}, {trinket.Description}, ${cost}"));
                trinketRow.AddChild(new Image(Anchor.AutoInline,
                                      new Vector2(120, 177),
                                      new TextureRegion(_decked.ArtManager.GetTexture($"images/{trinket.Icon}"), 0, 0, 240, 354)));

                trinketRow.AddChild(new Group(Anchor.AutoInline, new Vector2(50, 50), true));
                trinketRow.AddChild(
                        new Button(
                            Anchor.AutoInline,
                            new Vector2(100, 50),
                            "Buy")
                        {
                            OnPressed = (element) =>
                            {
                                Button buy = (Button)element;
                                // Same purchase rule as for cards, charging the rolled price and
                                // adding the trinket to the run.
                                if (Singleton<GameManager>.Get().PlayerData.CurrentRun.Credits >= cost)
                                {
                                    buy.IsDisabled = true;
                                    buy.Text.Text = "Sold!";
                                    Singleton<GameManager>.Get().PlayerData.CurrentRun.Credits -= cost;
                                    Singleton<GameManager>.Get().PlayerData.CurrentRun.PlayerTrinkets.Add(trinket);
                                    GameManager.SavePlayerData();
                                    playerCredits.Text = $"Credits: ${Singleton<GameManager>.Get().PlayerData.CurrentRun.Credits}";
                                }
                                else
                                {
                                    buy.Text.Text = "Can't";
                                }
                            },
                            NormalColor = Color.SlateGray

                        }
                    );
                trinketPanel.AddChild(trinketRow);
            }
            
            // The columns go into the shop group and the credits panel into its own group, and
            // both groups are then attached to the root.
            shopGroup.AddChild(cardPanel);
            shopGroup.AddChild(trinketPanel);
            playerCreditsGroup.AddChild(playerInfoPanel);
            _root.AddChild(playerCreditsGroup);
            _root.AddChild(shopGroup);

        }

        /// <summary>
        /// Story screen: a dimmed overlay holding the chat log, a button that appends random chat
        /// lines, and a close button that returns to the map.
        /// </summary>
        void SetStoryUi()
        {
            Image blank = _root.AddChild(new Image(
                Anchor.TopRight,
                Vector2.One,
                new TextureRegion(_decked.ArtManager.GetTexture("blank"),
                new Rectangle(0, 0, _decked.GameWidth, _decked.GameHeight)),
                false)
            {
                Color = new Color(Color.Black, 200)
            });
            // chatGroup is a child of the dimming image and scrolls on overflow; it is kept in a
            // field so AddChatToLog can append to it.
            chatGroup = blank.AddChild(new Panel(
                Anchor.AutoCenter,
                new Vector2(_decked.GameWidth / 2 - 50, _decked.GameHeight - 150),
                new Vector2(0, 50),
                false,
                true,
                true)
            {
            });

            _root.AddChild(new Button(
                Anchor.BottomRight,
                new Vector2(200, 50),
                "Add chat")
            {
                OnPressed = AddChatToLog
            });

            // AddChild returns the added button, so the close icon here becomes a child of the
            // button rather than a sibling.
            _root.AddChild(new Button(Anchor.TopRight, new Vector2(60, 60), null, null)
            {
                OnPressed = ShowMapUi
            }
            ).AddChild(new Image(
                Anchor.TopRight,
                new Vector2(60, 60),
                new TextureRegion(_decked.ArtManager.GetTexture("gui/close")),
                false));

        }

        /// <summary>
        /// Builds one chat line, alternating sides between calls. The first call (alternate becomes
        /// true) shows the player's character portrait on the left with light blue text; the next
        /// shows light green text with a mirrored brawler portrait on the right.
        /// </summary>
        Group ChatDialog(string chat)
        {
            alternate = !alternate;
            Group dialog = new Group(Anchor.AutoLeft, new Vector2(_decked.GameWidth - 50, 30), true);
            dialog.AddChild(new VerticalSpace(15));
            // The text bubble is half the game width less 160 pixels, and its height follows the
            // text.
            Panel textGroup = new Panel(Anchor.AutoInline, new Vector2(_decked.GameWidth / 2 - 160, 30), Vector2.Zero, true, false, true)
            {
                Texture = new NinePatch(_decked.ArtManager.GetTexture("gui/glasspanel"), 15),
                DrawColor = alternate ? Color.LightBlue : Color.LightGreen
            };
            // Text width is the measured width plus 10, capped at the bubble width. With a
            // GameWidth of 1920 the cap is 1920 / 2 - 160 = 800, so a 300-pixel line gets 310 and
            // a 900-pixel line gets 800.
            Vector2 size = _regularFont.MeasureString(chat);
            float sizeX = size.X + 10 > _decked.GameWidth / 2 - 160 ? _decked.GameWidth / 2 - 160 : size.X + 10;
            if (alternate)
            {
                // The portrait name is the lower-cased player type of the current run.
                string characterImageName = Singleton<GameManager>.Get().PlayerData.CurrentRun.PlayerType.ToString().ToLower();
                dialog.AddChild(new Group(Anchor.AutoInline, new Vector2(30, 2), true));
                dialog.AddChild(new Image(Anchor.AutoLeft, new Vector2(60, 60), new TextureRegion(_decked.ArtManager.GetTexture("images/" + characterImageName))));
                dialog.AddChild(new Group(Anchor.AutoInline, new Vector2(30, 2), true));
                textGroup.AddChild(new Paragraph(Anchor.AutoInlineIgnoreOverflow, sizeX, chat)
                {
                    TextColor = Color.LightBlue
                });
                dialog.AddChild(textGroup);
            }
            else
            {
                // On this side the bubble is added before the portrait, so the text sits left and
                // the image right.
                textGroup.AddChild(new Paragraph(Anchor.AutoInline, sizeX, chat)
                {
                    TextColor = Color.LightGreen
                });
                dialog.AddChild(textGroup);
                dialog.AddChild(new Group(Anchor.AutoInline, new Vector2(30, 2), true));
                dialog.AddChild(new Image(Anchor.AutoInline, new Vector2(60, 60), new TextureRegion(_decked.ArtManager.GetTexture("images/brawler")))
                {
                    ImageEffects = SpriteEffects.FlipHorizontally
                });
            }
            return dialog;
        }

        /// <summary>
        /// Defeat screen: clears the root, then offers a retry through TryAgain or giving up
        /// through QuitBattle.
        /// </summary>
        void SetBattleFailureUi()
        {
            SetNone();
            Panel gameOverPanel = new Panel(
                Anchor.AutoCenter,
                new Vector2(_decked.GameWidth - 50, _decked.GameHeight - 50),
                new Vector2(25, 25),
                false,
                false,
                true)
            {
                Texture = new NinePatch(_decked.ArtManager.GetTexture("gui/glasspanel"), 15)
            };
            gameOverPanel.AddChild(new Paragraph(
                Anchor.TopCenter,
                600,
                "You dieded!"));
                
            gameOverPanel.AddChild(new Button(
                Anchor.AutoCenter,
                new Vector2(150, 100),
                "Continue?")
            {
            OnPressed=TryAgain,
            NormalColor = Color.Purple
            });
            gameOverPanel.AddChild(new Button(
                Anchor.AutoCenter,
                new Vector2(300, 100),
                "I can't do this anymore...")
            {
                OnPressed = QuitBattle,
                NormalColor = Color.Purple
            });
            
            _root.AddChild(gameOverPanel);
            
        }
        /// <summary>
        /// Victory screen. Building it also applies the win: it shows the rank, offers three card
        /// rewards, grants credits, records defeated enemies, stores the fighter's health and
        /// counts the battle, so each build counts as one win.
        /// </summary>
        void SetBattleSuccessUi()
        {
            SetNone();
            var panel = new Panel(
                Anchor.Center,
                new Vector2(_decked.GameWidth - 50, _decked.GameHeight - 50),
                Vector2.Zero,
                false,
                false,
                true)
            {
                Texture = new NinePatch(_decked.ArtManager.GetTexture("gui/glasspanel"), 15)
            };
            panel.AddChild(new VerticalSpace(50));
            int numberOfCards = 3;
            BattleRankTypes battleRank = Singleton<GameManager>.Get().CurrentBattleRank;


            // Rank text is appended by the switch below; a rank without a case leaves the
            // paragraph empty.
            Paragraph battleWon = panel.AddChild(new Paragraph(Anchor.Center, 600, "", false)
            {
                RegularFont=_decked.ArtManager.GetFont("ethno",72)
            });

            panel.AddChild(new VerticalSpace(50));
            switch (battleRank) {
                case BattleRankTypes.S:
                    battleWon.Text += "S Rank!";
                    break;
                case BattleRankTypes.A:
                    battleWon.Text += "A Rank!";
                    break;
                case BattleRankTypes.B:
                    battleWon.Text += "B Rank!";
                    break;
                case BattleRankTypes.C:
                    battleWon.Text += "C Rank!";
                    break;
                case BattleRankTypes.D:
                    battleWon.Text += "D Rank!";
                    break;
            }

            List<CardDetail> cards = new List<CardDetail>();
            GameManager gameManager = Singleton<GameManager>.Get();
            // Each of the three picks rebuilds the pool from the character's non-starting cards
            // plus every card whose deck type is Any, then draws one index. Picks are independent,
            // so the same card can be offered twice.
            for (int i = 0; i < numberOfCards; i++) {
                
                // Single throws unless exactly one character record is named after the current
                // run's player type.
                List<Charactercard> charactercards = 
                    gameManager.Data.Characters.
                    Single(p => gameManager.PlayerData.CurrentRun.PlayerType.ToString().Equals(p.Name)).
                    CharacterCards.
                    Where(p => p.IsStartingCard == false).
                    ToList();

                List<CardDetail> cardChoices = charactercards.Select(p => p.Card.GetCardDetail()).ToList();
                cardChoices.AddRange(Singleton<GameManager>.Get().Data.Cards.Where(p => p.DeckType == DeckTypes.Any).Select(p => p.GetCardDetail()));

                
                int randomCard = Utility.GetRandom(0, cardChoices.Count);
                cards.Add(cardChoices[randomCard]);
                // Buttons are anchored left, centre and right by index, each shifted 200 pixels to
                // the right.
                panel.AddChild(new Button(i==0? Anchor.CenterLeft: i==1? Anchor.Center: Anchor.CenterRight, new Vector2(168, 244), "", null)
                {
                    OnPressed = (element) => 
                    {
                        // Choosing a card disables every sibling button of the same 168 by 244
                        // size, which are the other card choices, and greys their images; the City
                        // Map button is 150 by 100 and stays active. The captured index adds the
                        // card shown on this button to the deck.
                        foreach (Element siblingElement in element.GetSiblings(p => p.GetType() == typeof(Button) && ((Button)p).Size ==element.Size).ToList())
                        {
                            ((Button)siblingElement).IsDisabled = true;
                            siblingElement.GetChildren<Image>().ToList().ForEach(p => p.Color = Color.Gray);
                        }
                        Singleton<GameManager>.Get().PlayerData.CurrentRun.PlayerHand.AllCards.Add(cardChoices[randomCard]);
                        ((Button)element).IsDisabled = true;
                    },
                    PositionOffset= new Vector2(200, 0) 
                }).AddChild(new Image(i == 0 ? Anchor.Center : Anchor.CenterRight, new Vector2(158, 234), new TextureRegion(_decked.ArtManager.GetCard($"{cardChoices[randomCard].Title}", true), 0, 0, 240, 354)));
            }
            
            panel.AddChild(new VerticalSpace(50));
            // The reward is read for the label before GiveCreditRewards grants it.
            panel.AddChild(new Paragraph(Anchor.Center, _decked.GameWidth - 100, $"You win {Singleton<GameManager>.Get().PlayerData.CurrentRun.GetCurrentCreditReward()} credits!"));
            Singleton<GameManager>.Get().PlayerData.CurrentRun.GiveCreditRewards();
            // Enemy names come from the entity manager's list of enemies of the current fighter.
            Singleton<GameManager>.Get().PlayerData.CurrentRun.DefeatedEnemies.AddRange(_decked.EntityManager.GetEnemies(Singleton<GameManager>.Get().Fighter).Select(p => p.CharacterName));
            // The fighter's remaining health is kept as the starting health for the next fight.
            Singleton<GameManager>.Get().PlayerData.CurrentRun.PreFightPlayerHealth = Singleton<GameManager>.Get().Fighter.CurrentHealth;
            // The run's battle counter goes up each time this screen is built.
            Statistics stats = gameManager.PlayerData.CurrentRun.CurrentStats;
            stats.Battles++;
            panel.AddChild(new Button(
                Anchor.Center,
                new Vector2(150, 100),
                "City Map")
            {
                OnPressed = (element) =>
                {
                    // Leaving writes the battle's turn log, strips effects of four duration types
                    // from the fighter, then reuses ShowMapUi to clear the battle flag and open
                    // the map.
                    _decked.CardPlayedManager.WriteBattleTurns();
                    Singleton<GameManager>.Get().Fighter.RemoveEffects(DurationTypes.SwitchStance);
                    Singleton<GameManager>.Get().Fighter.RemoveEffects(DurationTypes.CurrentRound);
                    Singleton<GameManager>.Get().Fighter.RemoveEffects(DurationTypes.EntireBattle);
                    Singleton<GameManager>.Get().Fighter.RemoveEffects(DurationTypes.OneTime);
                    ShowMapUi(element);
                },
                NormalColor = Color.Purple
            });


            

            _root.AddChild(panel);
        }
        /// <summary>
        /// Round banner with the current round number and a random RoundStarterStrings line in the
        /// large font; it adds to the root without clearing it first.
        /// </summary>
        void SetRoundStartUi()
        {
            Panel panel = new Panel(
                Anchor.Center,
                new Vector2(_decked.GameWidth - 50, _decked.GameHeight - 50),
                new Vector2(25, 25),
                false,
                false,
                true)
            {
                Texture = new NinePatch(_decked.ArtManager.GetTexture("gui/glasspanel"), 15)
            };
            panel.AddChild(new VerticalSpace(200));
            panel.AddChild(new Paragraph(
                Anchor.Center,
                1200,
                $"<s>Round {Singleton<GameManager>.Get().CurrentRound}!\n{Utility.GetRandomListEntry("RoundStarterStrings")}</s>", true)
            {
                RegularFont = _largeFont
            }); 
            _root.AddChild(panel);
               
        }

        /// <summary>
        /// Public entry point for emptying this instance's root from outside.
        /// </summary>
        public void ClearUi()
        {
            SetNone();
        }

        /// <summary>
        /// Used by the game-over button: ends the run in player data, starts the title flow and
        /// expires this entity.
        /// </summary>
        void ReturnToTitle(Element element)
        {
            Singleton<GameManager>.Get().PlayerData.EndRun();
            _decked.EntityManager.StartTitle();
            _decked.EntityManager.ExpireEntity(_entityId);

        }
    }
}
