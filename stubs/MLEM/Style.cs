// Stand-in for MLEM (MLEM.Ui.Style): written from Decked's calls only; see README.md.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MLEM.Font;
using MLEM.Graphics;
using MLEM.Textures;

namespace MLEM.Ui.Style
{
    /// <summary>
    /// The defaults elements use for whatever the caller leaves unset. Out of the box every
    /// texture is a plain white pixel; callers replace them.
    /// </summary>
    public class UntexturedStyle
    {
        public float TextScale = 1;
        public GenericFont Font;
        public NinePatch PanelTexture;
        public NinePatch ButtonTexture;
        public NinePatch ButtonHoveredTexture;
        public NinePatch ScrollBarBackground;
        public NinePatch ScrollBarScrollerTexture;
        public NinePatch CheckboxTexture;
        public TextureRegion CheckboxCheckmark;
        /// <summary>Width, in pixels, tooltip text wraps at.</summary>
        public float TooltipTextWidth = 400;

        public UntexturedStyle(SpriteBatch batch)
        {
            Texture2D pixel = Pixel.Get(batch.GraphicsDevice);
            PanelTexture = ButtonTexture = ButtonHoveredTexture = new NinePatch(pixel, 0);
            ScrollBarBackground = ScrollBarScrollerTexture = CheckboxTexture = new NinePatch(pixel, 0);
            CheckboxCheckmark = new TextureRegion(pixel);
        }
    }

    /// <summary>
    /// A style value that may be unset; unset values are filled from the style when the element
    /// joins a <see cref="UiSystem"/>.
    /// </summary>
    public struct StyleProp<T>
    {
        readonly T _value;
        readonly bool _isSet;

        StyleProp(T value)
        {
            _value = value;
            _isSet = value != null;
        }

        public T OrDefault(T fallback) => _isSet ? _value : fallback;

        public static implicit operator StyleProp<T>(T value) => new StyleProp<T>(value);

        public static implicit operator T(StyleProp<T> prop) => prop._value;

        /// <summary>A colour times a factor (used with T = Color); an unset colour counts as white, i.e. untinted.</summary>
        public static Color operator *(StyleProp<T> prop, float factor) => (prop._isSet && prop._value is Color color ? color : Color.White) * factor;
    }
}
