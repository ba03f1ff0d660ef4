/*
 * Artemis component naming a nine-patch image, with an optional region size and a tint that
 * defaults to white.
 */
using Artemis.Interface;
using Microsoft.Xna.Framework;

namespace Decked.Lib.Components
{
    public class NinePatch : IComponent
    {
        public string Moniker => "NinePatch";
        public int? RegionSize { get; set; }
        public string Name { get; set; }
        public  Color Color { get; set; } = Color.White;
    }
}
