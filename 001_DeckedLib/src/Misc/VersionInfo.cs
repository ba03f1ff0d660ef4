using System.Reflection;

namespace Decked.Lib.Misc
{
    public static class VersionInfo
    {
        /// <summary>
        /// The version of the game library's assembly, for example "1.0.0.0".
        /// </summary>
        public static string GetAppVersion()
        {
            return typeof(VersionInfo).Assembly.GetName().Version?.ToString();
        }
    }
}
