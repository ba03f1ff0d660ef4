using System;
using Decked.Lib.Core;

namespace Decked.Lib.Misc
{
    /// <summary>
    /// Writes diagnostic lines to the console, only while the game runs in debug mode.
    /// </summary>
    public class Logger : Singleton<Logger>
    {
        private IDecked _decked;

        public void SetLogger(IDecked decked)
        {
            _decked = decked;
        }

        public void WriteInfo(string message)
        {
            if (_decked?.Debug == true)
            {
                Console.WriteLine($"{DateTime.Now:HH:mm:ss} {message}");
            }
        }
    }
}
