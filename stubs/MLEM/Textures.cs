// Stand-in for MLEM (MLEM.Textures, MLEM.Graphics): written from Decked's calls only; see README.md.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MLEM.Textures
{
    /// <summary>A texture whose corners keep their size and whose edges and middle stretch.</summary>
    public class NinePatch
    {
        internal readonly Texture2D Texture;
        /// <summary>Width of the fixed border, in texture pixels.</summary>
        internal readonly int Padding;

        public NinePatch(Texture2D texture, int padding)
        {
            Texture = texture;
            Padding = padding;
        }
    }

    /// <summary>A texture, or a rectangle of it.</summary>
    public class TextureRegion
    {
        internal readonly Texture2D Texture;
        internal readonly Rectangle Area;

        public TextureRegion(Texture2D texture) : this(texture, texture?.Bounds ?? Rectangle.Empty)
        {
        }

        public TextureRegion(Texture2D texture, int x, int y, int width, int height) : this(texture, new Rectangle(x, y, width, height))
        {
        }

        public TextureRegion(Texture2D texture, Rectangle area)
        {
            Texture = texture;
            Area = area;
        }
    }

    public static class NinePatchExtensions
    {
        /// <summary>Draws the nine-patch over the area; corners are scaled by <paramref name="scale"/>. A null patch draws nothing.</summary>
        public static void Draw(this SpriteBatch batch, NinePatch patch, Rectangle area, Color color, float scale)
        {
            if (patch?.Texture == null)
                return;
            Texture2D texture = patch.Texture;
            int padding = Math.Min(patch.Padding, Math.Min(texture.Width, texture.Height) / 2);
            int corner = Math.Min((int)(padding * scale), Math.Min(area.Width, area.Height) / 2);
            int[] sourceX = { 0, padding, texture.Width - padding, texture.Width };
            int[] sourceY = { 0, padding, texture.Height - padding, texture.Height };
            int[] targetX = { area.Left, area.Left + corner, area.Right - corner, area.Right };
            int[] targetY = { area.Top, area.Top + corner, area.Bottom - corner, area.Bottom };
            for (int column = 0; column < 3; column++)
            {
                for (int row = 0; row < 3; row++)
                {
                    var target = new Rectangle(targetX[column], targetY[row], targetX[column + 1] - targetX[column], targetY[row + 1] - targetY[row]);
                    var source = new Rectangle(sourceX[column], sourceY[row], sourceX[column + 1] - sourceX[column], sourceY[row + 1] - sourceY[row]);
                    if (target.Width > 0 && target.Height > 0 && source.Width > 0 && source.Height > 0)
                        batch.Draw(texture, target, source, color);
                }
            }
        }
    }
}

namespace MLEM.Graphics
{
    /// <summary>The settings a UI batch is begun with, so elements can end and restart it (e.g. to clip).</summary>
    public class SpriteBatchContext
    {
        /// <summary>Scissor testing is on, so a panel can clip its children with the device's scissor rectangle.</summary>
        static readonly RasterizerState Clipping = new RasterizerState { CullMode = CullMode.None, ScissorTestEnable = true };

        internal void Begin(SpriteBatch batch)
        {
            batch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.LinearClamp, null, Clipping);
        }
    }

    /// <summary>One white pixel per graphics device, for plain rectangles and lines.</summary>
    internal static class Pixel
    {
        static Texture2D _texture;

        internal static Texture2D Get(GraphicsDevice device)
        {
            if (_texture == null || _texture.GraphicsDevice != device || _texture.IsDisposed)
            {
                _texture = new Texture2D(device, 1, 1);
                _texture.SetData(new[] { Color.White });
            }
            return _texture;
        }
    }
}
