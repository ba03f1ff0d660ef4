/*
 * A named list of strings for one language, mapped by Newtonsoft.Json from the lowercase keys
 * language, name and values.
 */
using Newtonsoft.Json;

namespace Decked.Lib.GameObjects
{
    public class StringCollection
    {
        [JsonProperty("language")]
        public string Language { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("values")]
        public string[] Values { get; set; }
    }
}
