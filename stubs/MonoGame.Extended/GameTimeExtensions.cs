// Stand-in for MonoGame.Extended (MonoGame.Extended): written from Decked's calls only; see README.md.
using Microsoft.Xna.Framework;

namespace MonoGame.Extended
{
    public static class GameTimeExtensions
    {
        /// <summary>The frame's elapsed time in seconds.</summary>
        public static float GetElapsedSeconds(this GameTime gameTime)
        {
            return (float)gameTime.ElapsedGameTime.TotalSeconds;
        }
    }
}
