/*
 * Artemis component describing a tooltip: its text, a shown flag, a delay whose starting value is
 * kept in OrigianlDelay, colours, a maximum width, an offset and a UI type. GetText returns a
 * station's name with price when the tooltip was built with a Station; otherwise it returns Text.
 */
using System;
using Artemis.Interface;
using Decked.Lib.Enums;
using MLEM.Formatting;
using Microsoft.Xna.Framework;

namespace Decked.Lib.Components
{
    class ToolTip : IComponent
    {
        public string Moniker => "ToolTip";
        public TokenizedString TokenizedText { get; set; }
        public string Text { get; set; }
        public bool Shown { get; set; } = false;
        public float Delay { get; set; } = .5f;
        public float OrigianlDelay { get; set; }
        public Color BackgroundColor { get; set; } = Color.Black;
        public Color TextColor { get; set; } = Color.White;
        public int MaxWidth { get; set; } = 500;
        public Vector2 Offset { get; set; } = new Vector2(0, 30);
        public UiTypes UiType { get; set; } = UiTypes.ToolTip;
        private readonly object _obj;
        private readonly Type _type;

        /// <summary>
        /// Stores the delay in both OrigianlDelay and Delay, so the working value can be changed
        /// while the starting one stays kept.
        /// </summary>
        public ToolTip(float delay, Type type = null, object obj = null)
        {
            OrigianlDelay = delay;
            Delay = delay;
            _type = type;
            _obj = obj;
        }

        public string GetText()
        {
            if (_type != null && _obj != null)
            {
                // Matches on the type's simple Name; obj is then cast to Station, so it must
                // really be a Station when a type with that name is passed.
                if (_type.Name == "Station")
                {
                    var station = (Station)_obj;
                    
                    return station.GetNameWithPrice();
                }
                // Any other type, or a missing type or object, falls back to Text.
                return Text;
            }
            else
            {
                return Text;
            }
        }
    }
}
