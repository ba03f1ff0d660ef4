/*
 * Describes a trinket. RunData.ActivateTrinkets runs Script when ScriptTarget matches the
 * requested type. Trinketeffect wraps one Effect so effects can be held in an array.
 */
using Decked.Lib.Misc;

namespace Decked.Lib.GameObjects
{
    public class Trinket
    {

        public string Name { get; set; }
        public string Icon { get; set; }
        public string Description { get; set; }
        public string Metadata { get; set; }
        public int Rank { get; set; }
        public string Script { get; set; }
        public string ScriptTarget { get; set; }
        public Trinketeffect[] TrinketEffects { get; set; }
    }

    public class Trinketeffect
    {
        public Effect Effect { get; set; }
    }
}
