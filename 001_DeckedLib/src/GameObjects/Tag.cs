/*
 * A plain name-and-description pair with no behaviour of its own.
 */
using Decked.Lib.Core;
using Decked.Lib.Misc;
using Newtonsoft.Json;

namespace Decked.Lib.GameObjects
{
    public class Tag
    {
        public string Name { get; set; }
      
        public string Description { get; set; }
    }
}
