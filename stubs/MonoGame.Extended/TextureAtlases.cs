// Stand-in for MonoGame.Extended (MonoGame.Extended.TextureAtlases): written from Decked's calls only; see README.md.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MonoGame.Extended.TextureAtlases
{
    /// <summary>A rectangle of a texture, e.g. one frame of a sprite sheet.</summary>
    public class TextureRegion2D
    {
        /// <summary>
        /// Only code inside this stub can construct a region, since the constructor is internal
        /// here, whereas MonoGame.Extended's TextureRegion2D constructors are public.
        /// </summary>
        internal TextureRegion2D(Texture2D texture, Rectangle bounds)
        {
            Texture = texture;
            Bounds = bounds;
        }

        internal Texture2D Texture { get; }
        internal Rectangle Bounds { get; }
        public int Width => Bounds.Width;
        public int Height => Bounds.Height;
    }

    /// <summary>A whole texture drawn nine-sliced: corners of the region size stay unscaled.</summary>
    public class NinePatchRegion2D : TextureRegion2D
    {
        public NinePatchRegion2D(Texture2D texture, int regionSize)
            : base(texture, texture.Bounds)
        {
            RegionSize = regionSize;
        }

        internal int RegionSize { get; }
    }

    public static class SpriteBatchExtensions
    {
        /// <summary>
        /// Fills the rectangle with the region: nine-sliced for a NinePatchRegion2D (corners shrink
        /// only when the rectangle is smaller than two of them), stretched otherwise.
        /// </summary>
        public static void Draw(this SpriteBatch spriteBatch, TextureRegion2D region, Rectangle destination, Color color)
        {
            if (region is not NinePatchRegion2D ninePatch)
            {
                spriteBatch.Draw(region.Texture, destination, region.Bounds, color);
                return;
            }

            Rectangle source = region.Bounds;
            int border = Math.Max(0, Math.Min(ninePatch.RegionSize, Math.Min(source.Width, source.Height) / 2));
            int borderX = Math.Min(border, destination.Width / 2), borderY = Math.Min(border, destination.Height / 2);
            int[] sourceX = { source.Left, source.Left + border, source.Right - border, source.Right };
            int[] sourceY = { source.Top, source.Top + border, source.Bottom - border, source.Bottom };
            int[] destinationX = { destination.Left, destination.Left + borderX, destination.Right - borderX, destination.Right };
            int[] destinationY = { destination.Top, destination.Top + borderY, destination.Bottom - borderY, destination.Bottom };

            for (int column = 0; column < 3; column++)
            {
                for (int row = 0; row < 3; row++)
                {
                    var to = new Rectangle(destinationX[column], destinationY[row],
                        destinationX[column + 1] - destinationX[column], destinationY[row + 1] - destinationY[row]);
                    var from = new Rectangle(sourceX[column], sourceY[row],
                        sourceX[column + 1] - sourceX[column], sourceY[row + 1] - sourceY[row]);
                    if (to.Width > 0 && to.Height > 0 && from.Width > 0 && from.Height > 0)
                    {
                        spriteBatch.Draw(region.Texture, to, from, color);
                    }
                }
            }
        }

        public static void Draw(this SpriteBatch spriteBatch, TextureRegion2D region, Vector2 position, Color color,
            float rotation, Vector2 origin, Vector2 scale, SpriteEffects effects, float layerDepth)
        {
            spriteBatch.Draw(region.Texture, position, region.Bounds, color, rotation, origin, scale, effects, layerDepth);
        }
    }
}
