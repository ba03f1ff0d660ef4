/*
 * Internal Artemis component with no data beyond its Moniker, so it works as a tag.
 */
using Artemis.Interface;

namespace Decked.Lib.Components
{
    class Player : IComponent
    {
        public string Moniker => "Player";
    }
}
