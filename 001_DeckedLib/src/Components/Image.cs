/*
 * Artemis component naming an image to draw, with its classification (texture by default), a tint
 * that defaults to white and a horizontal flip flag.
 */
using Artemis.Interface;
using Decked.Lib.Enums;
using Microsoft.Xna.Framework;

namespace Decked.Lib.Components
{
    public class Image : IComponent
    {
        public string Moniker => "Image";
        public string Name { get; set; }
        public Classifications Classification { get; set; } = Classifications.Texture;
        public Color Color { get; set; } = Color.White;
        public bool FlippedHorizontally { get; set; } = false;
    }
}
