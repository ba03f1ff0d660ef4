/*
 * Artemis component giving an entity its draw Layer, which the constructor requires, plus a
 * settable Delay.
 */
using Artemis.Interface;
using Decked.Lib.Enums;

namespace Decked.Lib.Components
{
    public class Rendereable : IComponent
    {
        public string Moniker => "Rendereable";
        public Layers Layer { get; set; }
        public float Delay { get; set; }

        public Rendereable(Layers layer)
        {
            Layer = layer;
        }
    }
}
