/*
 * Entry point that creates the game, runs it, then disposes it.
 */
using Decked.Lib.Core;

namespace Decked.DesktopGL
{
    public static class Program
    {
        [System.STAThread]
        static void Main()
        {
            using (var game = new DeckedGame())
                game.Run();
        }
    }
}
