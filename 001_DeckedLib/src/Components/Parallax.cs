/*
 * Internal Artemis component pairing a named layer with a scroll speed.
 */
using Artemis.Interface;

namespace Decked.Lib.Components
{
    class Parallax : IComponent
    {
        public string Moniker => "Parallax";
        public string Name { get; set; }
        public float Speed { get; set; }
    }
}
