/*
 * Contract for looking up loaded art by name: textures, texture regions, animated sprites and
 * fonts at a given size. It also keeps a cache of card textures, filled from render targets and
 * read back by name and playable flag.
 */
using Microsoft.Xna.Framework.Graphics;
using MLEM.Extended.Font;
using MonoGame.Extended.Sprites;
using MonoGame.Extended.TextureAtlases;

namespace Decked.Lib.Core
{
    public interface IArtManager
    {
        Texture2D GetTexture(string name);
        
        TextureRegion2D GetTextureRegion(string name, int? regionSize = 15);

        AnimatedSprite GetAnimatedSprite(string name);

        void AddCardTexture(RenderTarget2D renderTarget, string name);
        Texture2D GetCard(string name, bool playable);
        void ClearCardTextures();

        GenericStashFont GetFont(string name, int size);
    }
}
