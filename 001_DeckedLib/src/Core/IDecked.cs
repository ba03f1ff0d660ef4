/*
 * Central game contract. It exposes the MonoGame Game, the Artemis EntityWorld, the display size
 * and scale, and the entity, art, sound and turn managers that other code reaches through it. Its
 * methods cover setup, the Update and Render calls made each frame, saving and loading, and
 * handling window resizes.
 */
using System;
using System.Collections.Generic;
using Artemis;
using Decked.Lib.Core.CardplayedHandler;
using Decked.Lib.GameObjects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Decked.Lib.Core
{
    public interface IDecked
    {
        Game Game { get; set; }
        EntityWorld World { get; set; }
        float Scale { get; set; }
        bool Debug { get; set; }
        int GameWidth { get; set; }
        int GameHeight { get; set; }
        IEntityManager EntityManager { get; set; }
        IArtManager ArtManager { get; set; }
        ISoundManager SoundManager { get; set; }
        /// <summary>
        /// Typed as the turn subject manager, which sends TurnAction updates to the registered
        /// handlers.
        /// </summary>
        ITurnSubjectManager CardPlayedManager { get; set; }
        SpriteBatch SpriteBatch { get; set; }
        GraphicsDevice GraphicsDevice { get; set; }
        int RegularFontSize { get; set; }

        void InitGame(SpriteBatch spriteBatch);
        ContentManager GetContent();
        void InitSystems();
        void StartGame();
        void InitData(ContentManager content, GraphicsDevice graphicsDevice);
        void Render(GameTime gameTime);
        void Update(GameTime gameTime);
        void SaveGame();
        void LoadGame();
        /// <summary>
        /// Has the (sender, EventArgs) event-handler shape, so it can be attached to a window
        /// size-change event.
        /// </summary>
        void WindowOnClientSizeChanged(object sender, EventArgs eventArgs);
        /// <summary>
        /// The playable flag decides which of the two versions of these cards is stored: the
        /// playable one or the one that can't be played.
        /// </summary>
        void StoreCardTextures(HashSet<CardDetail> cardsToStore, bool playable);
        GameTime GetGameTime();
    }
}
