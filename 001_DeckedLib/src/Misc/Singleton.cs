/*
 * Get returns a cached static T, constructing it with new() only while the field is null.
 */
namespace Decked.Lib.Misc
{
    public class Singleton<T> where T : new()
    {
        /// <summary>
        /// Each closed generic type, such as Singleton&lt;A&gt; versus Singleton&lt;B&gt;, has its
        /// own field.
        /// </summary>
        private static T _instance;
        public static T Get()
        {
            if (_instance is null)
            {
                _instance = new();
                return _instance;
            }
            return _instance;
        }
    }
}
