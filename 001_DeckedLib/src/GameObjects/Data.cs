using System.Collections.Generic;
using Decked.Lib.Quests;

namespace Decked.Lib.GameObjects
{
    /// <summary>
    /// The game data, loaded once from the content "Data".
    /// </summary>
    public class Data
    {
        public List<Card> Cards { get; set; }
        public List<Character> Characters { get; set; }
        public List<Trinket> Trinkets { get; set; }
        public List<Dialog> Dialogs { get; set; }
        public List<StringCollection> StringCollections { get; set; }
    }
}
