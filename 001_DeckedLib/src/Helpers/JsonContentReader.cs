using Microsoft.Xna.Framework.Content;
using Newtonsoft.Json;

namespace Decked.Lib.Helpers
{
    /// <summary>
    /// Reads a content object whose .xnb holds its JSON source as one string; the desktop build
    /// wraps Content/Data.json and Content/Credits.json so.
    /// </summary>
    public class JsonContentReader<T> : ContentTypeReader<T>
    {
        protected override T Read(ContentReader input, T existingInstance)
        {
            return JsonConvert.DeserializeObject<T>(input.ReadString());
        }
    }
}
