// Stand-in for MonoGame.Extended (MonoGame.Extended.VectorDraw): written from Decked's calls only; see README.md.
using Microsoft.Xna.Framework.Graphics;

namespace MonoGame.Extended.VectorDraw
{
    /// <summary>Decked only constructs this; it draws nothing.</summary>
    public class PrimitiveBatch
    {
        public PrimitiveBatch(GraphicsDevice graphicsDevice)
        {
        }
    }
}
