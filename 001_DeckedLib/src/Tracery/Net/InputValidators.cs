using System.Linq;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Decked.Lib.Tracery.Net
{
    /// <summary>
    /// This class contains a validator for whether or not the symbol list part of the expansion rules is correctly formatted json. 
    /// </summary>
    public static class InputValidators
    {
        /// <summary>
        /// A validator to check if the supplied input is a valid json object.
        /// </summary>
        /// <param name="input">The string to check.</param>
        /// <returns>True if the input is parsable into a json object, false otherwise.</returns>
        public static bool IsValidJson(string input)
        {
            var strInput = input.TrimStart();
            // Cheap pre-check: only text starting with '{' or '[' after leading whitespace is
            // parsed. Empty or whitespace-only input yields '\0' here and returns false.
            if (strInput.FirstOrDefault() != '{' && strInput.FirstOrDefault() != '[')
            {
                return false;
            }

            try
            {
                // Parses the untrimmed input. Only reader errors are caught; any other exception
                // propagates to the caller.
                JToken.Parse(input);
                return true;
            }
            catch (JsonReaderException)
            {
                return false;
            }
        }
    }
}
