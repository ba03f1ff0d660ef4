/*
 * Loads and caches visual assets by name: fonts from TTF files, textures and animated sprite
 * sheets through the content manager, and nine-patch regions built on those textures. Pre-rendered
 * card images live in a separate map that GetTexture checks before the content pipeline. Each
 * cache is filled on first request and then reused, while fonts and sprites come back as new
 * wrappers around the cached data.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using MLEM.Extended.Font;
using MonoGame.Extended.TextureAtlases;
using MonoGame.Extended.Content;
using MonoGame.Extended.Sprites;
using MonoGame.Extended.Serialization;
using FontStashSharp;

namespace Decked.Lib.Core
{
    public class ArtManager : IArtManager
    {
        private readonly ContentManager _content;
        private readonly Dictionary<string, FontSystem> _fonts;
        private readonly Dictionary<string, Texture2D> _textures;
        private readonly Dictionary<string, Texture2D> _cardTextures;
        /// <summary>
        /// Keyed "name.size", so one texture can carry several nine-patch regions with different
        /// border sizes.
        /// </summary>
        private readonly Dictionary<string, TextureRegion2D> _textureRegions;
        private readonly Dictionary<string, SpriteSheet> _spriteSheets;

        public ArtManager(ContentManager content)
        {
            _content = content;
            _fonts = new Dictionary<string, FontSystem>();
            _textures = new Dictionary<string, Texture2D>();
            _cardTextures = new Dictionary<string, Texture2D>();
            _textureRegions = new Dictionary<string, TextureRegion2D>();
            _spriteSheets = new Dictionary<string, SpriteSheet>();
        }

        public GenericStashFont GetFont(string name, int size)
        {
            // The cache key is the font name alone; one FontSystem serves every size, and each
            // call wraps a font of the requested size.
            if (!_fonts.ContainsKey(name))
            {
                FontSystem fontSystem = new FontSystem();
                using (var stream = TitleContainer.OpenStream("Content\\fonts\\" + name + ".ttf"))
                {
                    fontSystem.AddFont(stream);
                }
  
                _fonts.Add(name, fontSystem);
            }

            return new GenericStashFont(_fonts[name].GetFont(size), null, null ); 
        }

        public Texture2D GetTexture(string name)
        {
            // The key of a rendered card, such as the stance button's image, gives that card.
            if (_cardTextures.ContainsKey(name))
            {
                return _cardTextures[name];
            }

            // Asset names use hyphens for spaces, so "fire bolt" loads "fire-bolt"; the hyphenated
            // form is also the cache key.
            var trimmedName = name.Replace(' ', '-');
            if (!_textures.ContainsKey(trimmedName))
            {
                try
                {
                    _textures.Add(trimmedName, _content.Load<Texture2D>(trimmedName));
                }
                catch (Exception)
                {
                    _textures.Add(trimmedName, _content.Load<Texture2D>("images\\abstract-038"));
                }

                // Compares the name as passed, so only a request for exactly "blank" writes the
                // single white pixel.
                if (name.Equals("blank"))
                {
                    _textures[trimmedName].SetData(new[] {
                        new Color(Color.White, 1.0f)
                    });
                }
            }

            return _textures[trimmedName];
        }

        public TextureRegion2D GetTextureRegion(string name, int? regionSize = 15)
        {
            var region = regionSize.HasValue ? regionSize.Value : 15;
            var texture = GetTexture(name);
            // The key uses regionSize as passed, so null gives "name." and an explicit 15 gives
            // "name.15": two entries, both with a 15-pixel border.
            var key = $"{name}.{regionSize}";

            if (!_textureRegions.ContainsKey(key))
            {
                _textureRegions.Add(key, new NinePatchRegion2D(texture, region));
            }

            return _textureRegions[key];
        }

        public AnimatedSprite GetAnimatedSprite(string name)
        {
            var key = name + "_sf.sf";
            if (!_spriteSheets.ContainsKey(key))
            {
                _spriteSheets.Add(key, _content.Load<SpriteSheet>(key, new JsonContentLoader()));
            }

            // The sheet is shared, but each caller gets its own AnimatedSprite, so animation
            // playback is not shared.
            return new AnimatedSprite(_spriteSheets[key]);
        }

        public void AddCardTexture(RenderTarget2D renderTarget, string name)
        {
            if (!_cardTextures.ContainsKey(name))
            {
                _cardTextures.Add(name, renderTarget);
            } else
            {
                _cardTextures[name] = renderTarget;
            }   
        }

        
        public Texture2D GetCard(string name, bool playable)
        {
            // Builds the key StoreCardTextures uses: "Quick Strike" with playable false gives
            // "card_Quick_Strike_nonplayable". The indexer throws if that card was never stored.
            name = "card_" + name.Replace(" ", "_") + "_" + (playable ? "playable" : "nonplayable");
            return _cardTextures[name];
        }

        public void ClearCardTextures()
        {
            _cardTextures.Clear();
        }
    }
}
