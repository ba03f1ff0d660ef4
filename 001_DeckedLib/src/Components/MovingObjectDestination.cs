/*
 * Artemis component giving an entity a target Position and a Speed, with an optional return to
 * OriginalPosition after a wait.
 */
using Artemis.Interface;
using Microsoft.Xna.Framework;

namespace Decked.Lib.Components
{
    public class MovingObjectDestination : IComponent
    {
        public string Moniker => "MovingObjectDestination";
        public Vector2 Position { get; set; }
        /// <summary>
        /// A public nullable field rather than a property; it stays null until something records a
        /// starting point.
        /// </summary>
        public Vector2? OriginalPosition = null;
        public float Speed { get; set; } = 0.1f;
        public float WaitBeforeReturning { get; set; } = 0;
        public bool ReturnToOriginalPosition { get; set; } = false;
    }
}
