/*
 * Hosts the desktop MonoGame window and hands each lifecycle stage to an IDecked core. The
 * constructor sets up the window, the graphics profile and the resize handler. Initialize creates
 * the shared sprite and primitive batches and the core, and LoadContent loads data and systems
 * through the core before starting the game. Update and Draw pass each frame to the core. Pressing
 * space toggles a debug flag held both here and on the core, and while it is set Draw overlays the
 * frame rate, mouse position, fighter stats and UI-state history.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoGame.Extended.Input;
using MonoGame.Extended.VectorDraw;
using System;
using System.Linq;
using Decked.Lib.Core;
using Decked.Lib.Misc;
using MLEM.Extended.Font;

namespace Decked.DesktopGL
{
    public class DeckedGame : Game
    {
        readonly GraphicsDeviceManager _graphics;
        public Lib.Core.IDecked Decked;
        public SpriteBatch SpriteBatch;
        public PrimitiveBatch PrimitiveBatch;
        public bool debug = false;
        /// <summary>
        /// Back-buffer size applied in Initialize; the user can still resize the window afterwards
        /// because AllowUserResizing is on.
        /// </summary>
        readonly int windowWidth = 1366, windowHeight = 768;

        readonly FrameCounter _frameCounter;
        private GenericStashFont _spriteFont;

        public DeckedGame()
        {
            _graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            IsMouseVisible = true;

            Window.AllowUserResizing = true;
            Window.Title = "Decked";

            _graphics.GraphicsProfile = GraphicsProfile.HiDef;

            // Decked is only assigned later, in Initialize; the handler forwards to it.
            Window.ClientSizeChanged += WindowOnClientSizeChanged;

            // Create a new instance of the frame counter class
            _frameCounter = new FrameCounter();
        }
        /// <summary>
        /// Passes resize events unchanged to the core.
        /// </summary>
        private void WindowOnClientSizeChanged(object sender, EventArgs eventArgs)
        {
            Decked.WindowOnClientSizeChanged(sender, eventArgs);
        }

        protected override void Initialize()
        {
            SpriteBatch = new SpriteBatch(GraphicsDevice);
            PrimitiveBatch = new PrimitiveBatch(GraphicsDevice);
            // The core is built around this game instance and given the shared SpriteBatch before
            // the back-buffer size is applied.
            Decked = new Lib.Core.Decked(this);
            Decked.InitGame(SpriteBatch);
            _graphics.PreferredBackBufferHeight = windowHeight;
            _graphics.PreferredBackBufferWidth = windowWidth;
            // With vertical sync off, presenting a frame does not wait for the display refresh.
            _graphics.SynchronizeWithVerticalRetrace = false;
            _graphics.ApplyChanges();

            base.Initialize();
        }

        protected override void LoadContent()
        {
            // Data is loaded before systems are initialised, and the debug font comes from the art
            // manager after both, just before the game starts.
            Decked.InitData(Content, this.GraphicsDevice);
            Decked.InitSystems();
            _spriteFont = Decked.ArtManager.GetFont("cascadia", 18);
            Decked.StartGame();
        }

        protected override void Update(GameTime gameTime)
        {
            // Comparing with the previous frame's keyboard state makes the toggle fire once per
            // press of space, not on every frame the key is held.
            var keyState = KeyboardExtended.GetState();
            // if space is pressed, toggle debug mode
            if (keyState.WasKeyJustDown(Keys.Space))
            {
                debug = !debug;
                // Mirrors the flag onto the core so it sees the same debug state as this overlay.
                Decked.Debug = debug;
            }
            Decked.Update(gameTime);
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            // Clears to red, lets the core render, then draws the debug overlay last so it sits on
            // top.
            GraphicsDevice.Clear(Color.Red);
            base.Draw(gameTime);
            Decked.Render(gameTime);
            DrawDebugInfo(gameTime);
        }

        private void DrawDebugInfo(GameTime gameTime)
        {
            // The frame counter is only fed while debug is on.
            if (!debug)
                return;
            // Update the frame counter.
            var deltaSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            _frameCounter.Update(deltaSeconds);
            // The overlay uses its own Begin/End pair on the shared SpriteBatch.
            SpriteBatch.Begin(SpriteSortMode.Deferred);
            // Draw the string representation of the frame counter's current frames
            // per second count variable at a fixed location.
            var fps = string.Format("FPS: {0}", _frameCounter.AverageFramesPerSecond);
            // Text lines sit at fixed y offsets: fighter lines use 48 to 84 and 132 to 156,
            // leaving 96 to 120 for the UI-type lines drawn after this block.
            _spriteFont.DrawString(SpriteBatch, fps, new Vector2(1, 1), Color.Black);
            var xString = string.Format("X: {0}", Mouse.GetState().X);
            _spriteFont.DrawString(SpriteBatch, xString, new Vector2(1, 16), Color.Black);
            var yString = string.Format("Y: {0}", Mouse.GetState().Y);
            _spriteFont.DrawString(SpriteBatch, yString, new Vector2(1, 32), Color.Black);
            // Fighter lines are drawn only while the game manager has a fighter.
            if (GameManager.Get().Fighter != null)
            {
                _spriteFont.DrawString(SpriteBatch, string.Format("Player Effects:  " +
                                                                  "{0}",
                                                                  string.Join(",", GameManager.Get().Fighter?.CurrentEffects?.Select(p => p.Name))), new Vector2(1, 48), Color.Black);
                _spriteFont.DrawString(SpriteBatch, string.Format("Player Strength: {0}",
                    GameManager.Get().Fighter?.Strength), new Vector2(1, 60), Color.Black);
                _spriteFont.DrawString(SpriteBatch, string.Format("Player Next Strength: {0}",
                    GameManager.Get().Fighter?.NextStrengthAmount), new Vector2(1, 72), Color.Black);
                _spriteFont.DrawString(SpriteBatch, string.Format("Player Next Attack: {0}",
                    GameManager.Get().Fighter?.NextAttackDamage), new Vector2(1, 84), Color.Black);
                _spriteFont.DrawString(SpriteBatch, string.Format("Game Level: {0}",
                    GameManager.Get().PlayerData.CurrentGameLevel), new Vector2(1, 132), Color.Black);
                // Shows the fighter's own trinkets and, on the next line, those recorded on the
                // current run.
                _spriteFont.DrawString(SpriteBatch, $"Player Trinkets: {String.Join(",", GameManager.Get().Fighter.Trinkets.Select(p => p.Name))}", new Vector2(1, 144), Color.Black);
                _spriteFont.DrawString(SpriteBatch, $"Player gamemanager Trinkets: {String.Join(",", GameManager.Get().PlayerData.CurrentRun.PlayerTrinkets.Select(p => p.Name))}",
                    new Vector2(1, 156), Color.Black);
            }

            _spriteFont.DrawString(SpriteBatch, $"Ui Type: {Decked.EntityManager.UiType}",
                new Vector2(1, 96), Color.Black);
            _spriteFont.DrawString(SpriteBatch, $"Previous Ui Type: {Decked.EntityManager.PreviousUiType}",
                new Vector2(1, 108), Color.Black);
            // Lists the whole history of previous UI types, separated by commas.
            _spriteFont.DrawString(SpriteBatch, $"Previous Uis: {String.Join(", ", Decked.EntityManager._previousUiTypes)}",
                new Vector2(1, 120), Color.Black);

            SpriteBatch.End();
        }
    }
}
