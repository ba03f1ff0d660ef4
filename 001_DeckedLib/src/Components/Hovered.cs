/*
 * Artemis component that marks an entity as hovered and carries a tint colour.
 */
using Artemis.Interface;
using Microsoft.Xna.Framework;

namespace Decked.Lib.Components
{
    public class Hovered : IComponent
    {
        public string Moniker => "Hovered";
        public Color Color { get; set; }
    }
}
