/*
 * Holds the managers, the Artemis entity world and the drawing objects, and drives them each
 * frame. The calls must come in order. InitData stores the content manager and graphics device and
 * loads game data into the GameManager singleton. InitGame supplies the SpriteBatch. Only then can
 * InitSystems build the art and sound managers, register the world's systems and pre-render every
 * card, because card rendering needs all three. After that, Update handles debug keys, advances
 * the world and ticks coroutines, and Render runs the draw-loop system.
 */
using Artemis;
using Artemis.Manager;
using Decked.Lib.Components;
using Decked.Lib.Core.CardplayedHandler;
using Decked.Lib.GameObjects;
using Decked.Lib.Enums;
using Decked.Lib.Helpers;
using Decked.Lib.Misc;
using Decked.Lib.Systems;
using MLEM.Font;
using MLEM.Formatting;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Linq;
using MonoGame.Extended.Input;
using Coroutine;

namespace Decked.Lib.Core
{
    public class Decked : IDecked
    {
        public int RegularFontSize { get; set; }
        public EntityWorld World { get; set; }
        public Game Game { get; set; }
        public bool Debug { get; set; }
        public int GameWidth
        {
            // Reads the window size on each access and falls back to 1366x768 when no Game is set;
            // the setter discards its value.
            get { return Game?.Window.ClientBounds.Width ?? 1366; }
            set { }
        }

        public int GameHeight
        {
            get { return Game?.Window.ClientBounds.Height ?? 768; }
            set { }
        }

        public IEntityManager EntityManager { get; set; }
        public IArtManager ArtManager { get; set; }
        public ISoundManager SoundManager { get; set; }
        public ITurnSubjectManager CardPlayedManager { get; set; }
        public SpriteBatch SpriteBatch { get; set; }
        public GraphicsDevice GraphicsDevice { get; set; }
        /// <summary>
        /// Scales the card title text only while cards are pre-rendered, so later changes do not
        /// reach card images already stored.
        /// </summary>
        public float Scale { get; set; } = 0.5f;

        private ContentManager _content;
        private RenderSystem _renderSystem;
        private GameTime _gameTime;

        public Decked(Game game)
        {
            Game = game;
            RegularFontSize = 24;
            Singleton<Logger>.Get().SetLogger(this);
        }

        public void InitSystems()
        {
            // The three observers are attached before CreateBattleTurn, so they are all registered
            // when the current round's turn is created.
            CardPlayedManager = new CardplayedHandler.CardPlayedManager( this);
            CardPlayedManager.AddObserver(new CardplayedManager.AtRoundEndHandler(this));
            CardPlayedManager.AddObserver(new AtRoundStartHandler(this));
            CardPlayedManager.AddObserver(new OnBattleEndHandler(this));
            CardPlayedManager.CreateBattleTurn(Singleton<GameManager>.Get().CurrentRound);

            // Both managers read content through GetContent, which stays null until InitData has
            // run.
            ArtManager = new ArtManager(GetContent());
            SoundManager = new SoundManager(GetContent());

            World = new EntityWorld(false, true, true) { PoolCleanupDelay = 1 };

            // RenderSystem goes on the draw loop and every other system on the update loop, so
            // World.Draw and World.Update run separate sets.
            _renderSystem = new RenderSystem(this);
            World.SystemManager.SetSystem(_renderSystem, GameLoopType.Draw);
            World.SystemManager.SetSystem(new ExpireSystem(this), GameLoopType.Update);
            World.SystemManager.SetSystem(new DragCardSystem(this), GameLoopType.Update);
            World.SystemManager.SetSystem(new MovingObjectSystem(this), GameLoopType.Update);
            World.SystemManager.SetSystem(new UpdateSystem(this), GameLoopType.Update);
            World.SystemManager.SetSystem(new TweenSystem(this), GameLoopType.Update);
            World.SystemManager.SetSystem(new CardListSystem(this), GameLoopType.Update);
            World.InitializeAll(false);

            EntityManager = new EntityManager(World, this);
            // A HashSet renders details it treats as equal only once. Each detail is then rendered
            // twice, as playable and non-playable, giving two stored keys per card.
            var cardsToStore = Singleton<GameManager>.Get().Data.Cards.Select(p => p.GetCardDetail()).ToHashSet();
            StoreCardTextures(cardsToStore, true);
            StoreCardTextures(cardsToStore, false);

        }

        public ContentManager GetContent()
        {
            return _content;
        }

        public void InitData(ContentManager content, GraphicsDevice graphicsDevice)
        {
            _content = content;
            GraphicsDevice = graphicsDevice;
            Singleton<GameManager>.Get().Data = content.Load<Data>("Data");
            Singleton<GameManager>.Get().Credits = content.Load<Credits>("Credits").ToString();
            Singleton<GameManager>.Get().LoadPlayerData();
        }

        public void StoreCardTextures(HashSet<CardDetail> cardsToStore, bool playable)
        {
            var cardPlateImage = ArtManager.GetTexture("card/cardFront");
            var costIcon = ArtManager.GetTexture("card/costIcon");
            var strengthIcon = ArtManager.GetTexture("card/strengthIcon");
            var blank = ArtManager.GetTexture("card/blank");
            var font = ArtManager.GetFont("ethno", RegularFontSize);
            // Offsets and sizes below are multiplied by imageSize, which is 1, so the numbers are
            // pixel positions inside the 512x512 target.
            var imageSize = 1;
            var spatial = new SpatialDetails { X = 0, Y = 0, Width = 120, Height = 177 };
            var textFormatter = new TextFormatter();

            foreach (var cardDetail in cardsToStore)
            {
                // Each card gets its own target, which the art manager keeps, so the next card
                // never draws over it.
                var renderTarget = new RenderTarget2D(GraphicsDevice, 512, 512, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);

                GraphicsDevice.SetRenderTarget(renderTarget);
                SpriteBatch.Begin();
                GraphicsDevice.Clear(Color.Transparent);

                var cardIcon = ArtManager.GetTexture("images/" + cardDetail.Icon);

                // The default Begin draws in call order, so later draws cover earlier ones. The
                // order is plate, cost icon, shaded panels, strength icon, title backdrop, card
                // art, then text.
                SpriteBatch.Draw(cardPlateImage, new Vector2(spatial.X, spatial.Y), new Rectangle(0, 0, cardPlateImage.Width, cardPlateImage.Height), cardDetail.CardColor, spatial.RotationX, Vector2.Zero, new Vector2(imageSize), SpriteEffects.None, 1.0f);
                // This tint is the only drawn difference between the variants: spring green when
                // playable, red otherwise.
                SpriteBatch.Draw(costIcon, new Vector2(spatial.X - (5 * imageSize), spatial.Y - (5 * imageSize)), null, playable ? Color.SpringGreen : Color.Red, spatial.RotationX, Vector2.Zero, new Vector2(imageSize * 0.85F), SpriteEffects.None, 1.0f);
                SpriteBatch.Draw(blank, new Vector2(40 * imageSize + spatial.X, 70 * imageSize + spatial.Y), new Rectangle(0, 0, (175), (175)), new Color(20, 20, 20, 90), spatial.RotationX, new Vector2(0, 0), new Vector2(imageSize), SpriteEffects.None, 1.0f);
                SpriteBatch.Draw(blank, new Vector2(55 * imageSize + spatial.X, 85 * imageSize + spatial.Y), new Rectangle(0, 0, (145), (145)), new Color(20, 20, 20, 1), spatial.RotationX, new Vector2(0, 0), new Vector2(imageSize), SpriteEffects.None, 1.0f);
                SpriteBatch.Draw(strengthIcon, new Vector2(5 * imageSize + spatial.X, 75 * imageSize + spatial.Y), null, cardDetail.ActionColor, spatial.RotationX, new Vector2(0, 0), new Vector2(imageSize), SpriteEffects.None, 1.0f);
                SpriteBatch.Draw(blank, new Vector2(65 * imageSize + spatial.X, 10 * imageSize + spatial.Y), new Rectangle(0, 0, (150), (40)), new Color(20, 20, 20, 125), spatial.RotationX, new Vector2(0, 0), new Vector2(imageSize), SpriteEffects.None, 1.0f);
                SpriteBatch.Draw(cardIcon, new Vector2(58 * imageSize + spatial.X, 85 * imageSize + spatial.Y), null, Color.White, spatial.RotationX, new Vector2(0, 0), new Vector2(0.9F * imageSize), SpriteEffects.None, 1.0f);

                var text = Misc.Utility.WrapText(cardDetail.Title.Trim(), font, 170);
                // The absolute value is shown, so a card action value of -6 appears as "6".
                var cardBonusValue = Math.Abs(cardDetail.CardActionsValue).ToString();

                font.DrawString(SpriteBatch, text, new Vector2(spatial.X + 70 * imageSize, spatial.Y + 10 * imageSize), Color.White, spatial.RotationX, new Vector2(0, 0), 1.2F * Scale, SpriteEffects.None, 1.0f);
                // The cost is drawn first in black, two pixels right and down, then in the cost
                // colour at (20,15), which leaves a drop shadow.
                font.DrawString(SpriteBatch, cardDetail.StaminaCost.ToString(), new Vector2(spatial.X + 22 * imageSize, spatial.Y + 17 * imageSize), Color.Black, spatial.RotationX, new Vector2(0, 0), 1.5F * imageSize, SpriteEffects.None, 1.0f);
                font.DrawString(SpriteBatch, cardDetail.StaminaCost.ToString(), new Vector2(spatial.X + (20 * imageSize), spatial.Y + 15 * imageSize), cardDetail.CostIconColor, spatial.RotationX, new Vector2(0, 0), 1.5F * imageSize, SpriteEffects.None, 1.0f);
                font.DrawString(SpriteBatch, cardBonusValue, new Vector2(spatial.X + (25 * imageSize), spatial.Y + 90 * imageSize), Color.White, spatial.RotationX, new Vector2(0, 0), 1.2F * imageSize, SpriteEffects.None, 1.0f);

                //Get a formatted Tokenized string back
                var tokString = textFormatter.Tokenize(font, cardDetail.ActionDetails, TextAlignment.Center);
                //Now split it up so that it fits into the desired width
                tokString.Split(font, 300, imageSize, TextAlignment.Left);
                //Draw the formatted text
                tokString.Draw(new GameTime(), SpriteBatch, new Vector2(spatial.X + (35 * imageSize), spatial.Y + 250 * imageSize), font, Color.White, 0.6F * imageSize, 1.0f);

                font.DrawString(SpriteBatch, cardDetail.CardTypeDisplay, new Vector2(spatial.X + (120 * imageSize), spatial.Y + (52 * imageSize)), Color.Black, spatial.RotationX, new Vector2(0, 0), 0.6F * imageSize, SpriteEffects.None, 1.0f);

                // The key matches the one GetCard builds. Storing before End works because the
                // same target object receives the pixels when End flushes the batch.
                ArtManager.AddCardTexture(renderTarget, "card_" + cardDetail.Title.Replace(" ", "_") + "_" + (playable ? "playable" : "nonplayable"));
                // The batch has to end for each card before the next SetRenderTarget switches
                // targets.
                SpriteBatch.End();
            }

            // Restores the back buffer as the draw target once every card is stored.
            GraphicsDevice.SetRenderTarget(null);
        }

        public void Render(GameTime gameTime)
        {
            // Kept so GetGameTime returns the time from the latest Update or Render call.
            _gameTime = gameTime;
            World.Draw();
        }

        public void Update(GameTime gameTime)
        {
            _gameTime = gameTime;
            // IsKeyDown holds on every frame the key is down, so each action below repeats once
            // per frame until release. Holding W for five frames raises Scale from 0.5 to about
            // 1.0.
            if (KeyboardExtended.GetState().IsKeyDown(Keys.Escape))
            {
                EntityManager.AddQuitConfirmationUi();
            }

            var keyboardState = KeyboardExtended.GetState();
            if (keyboardState.IsKeyDown(Keys.Q))
            {
                EntityManager.RemoveTitleUi();
            }

            if (keyboardState.IsKeyDown(Keys.P))
            {
                EntityManager.AddTitleUi();
            }

            if (keyboardState.IsKeyDown(Keys.W))
            {
                Scale += 0.1f;
            }

            if (keyboardState.IsKeyDown(Keys.S))
            {
                Scale -= 0.1f;
            }

            if (keyboardState.IsKeyDown(Keys.X))
            {
                EntityManager.PrintEntities();
            }


            // Systems update first, then coroutines advance by the frame's elapsed seconds.
            World.Update();
            CoroutineHandler.Tick(gameTime.ElapsedGameTime.TotalSeconds);
        }

        public void InitGame(SpriteBatch spriteBatch)
        {
            SpriteBatch = spriteBatch;
        }

        /// <summary>
        /// GameWidth and GameHeight read the window on each access, so no size is cached.
        /// </summary>
        public void WindowOnClientSizeChanged(object sender, EventArgs eventArgs)
        {
        }

        public GameTime GetGameTime()
        {
            return _gameTime;
        }

        public void SaveGame()
        {
            // Saving uses a static GameManager method, while loading goes through the singleton
            // instance.
            GameManager.SavePlayerData();
        }

        public void LoadGame()
        {
            Singleton<GameManager>.Get().LoadPlayerData();
        }

        public void StartGame()
        {
            // Needs EntityManager, which exists only after InitSystems.
            EntityManager.AddTitleUi();
        }
    }
}
