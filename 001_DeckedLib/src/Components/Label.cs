/*
 * Artemis component holding an entity's text, both as a plain string and as an MLEM
 * TokenizedString, with its colour, font name and size, a drop-shadow flag, a text position and an
 * optional background panel with its own colour.
 */
using Artemis.Interface;
using Decked.Lib.Enums;
using MLEM.Formatting;
using Microsoft.Xna.Framework;

namespace Decked.Lib.Components
{
    public class Label : IComponent
    {
        public string Moniker => "Label";
        public Color Color { get; set; } = Color.Gold;
        public TokenizedString TokenizedText { get; set; }
        public string Text { get; set; }
        /// <summary>
        /// The setter is internal, so only code in this assembly can change the classification away
        /// from Text.
        /// </summary>
        public Classifications Classification { get; internal set; } = Classifications.Text;
        public string FontName { get; set; } = "Detail";
        public bool ShowDropShadow { get; set; }
        public int FontSize { get; set; } = 24;
        public Vector2 TextPosition { get; set; }
        public bool DrawPanel { get; set; } = true;
        public Color PanelColor { get; set; } = Color.White;
    }
}
