// Stand-in for MLEM (MLEM.Font, MLEM.Extended.Font, MLEM.Formatting): written from Decked's calls only; see README.md.
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using FontStashSharp;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MLEM.Font;
using MLEM.Graphics;

namespace MLEM.Font
{
    /// <summary>The font type the UI and the formatter take.</summary>
    public abstract class GenericFont
    {
        /// <summary>Height of one line of text at scale 1.</summary>
        internal abstract float LineHeight { get; }

        public abstract Vector2 MeasureString(string text);

        public abstract void DrawString(SpriteBatch batch, string text, Vector2 position, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth);

        public void DrawString(SpriteBatch batch, string text, Vector2 position, Color color)
        {
            DrawString(batch, text, position, color, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
        }
    }
}

namespace MLEM.Extended.Font
{
    /// <summary>A FontStashSharp font.</summary>
    public class GenericStashFont : GenericFont
    {
        readonly SpriteFontBase _font;

        /// <param name="bold">accepted for the callers' signature; no bold text here, so unused</param>
        /// <param name="italic">accepted for the callers' signature; no italic text here, so unused</param>
        public GenericStashFont(SpriteFontBase font, SpriteFontBase bold, SpriteFontBase italic)
        {
            // The bold and italic fonts are dropped here, unlike MLEM's GenericStashFont, which
            // keeps them so that bold and italic text can be drawn with them.
            _font = font;
        }

        internal override float LineHeight => _font.LineHeight;

        public override Vector2 MeasureString(string text) => _font.MeasureString(text);

        /// <summary>Draws the text; FontStashSharp cannot mirror text, so <paramref name="effects"/> is not applied.</summary>
        public override void DrawString(SpriteBatch batch, string text, Vector2 position, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            _font.DrawText(batch, text, position, color, scale: new Vector2(scale), rotation: rotation, origin: origin, layerDepth: layerDepth);
        }
    }
}

namespace MLEM.Formatting
{
    /// <summary>
    /// This stub has only Left and Center, while MLEM's TextAlignment also has Right.
    /// </summary>
    public enum TextAlignment
    {
        Left,
        Center
    }

    /// <summary>
    /// Reads formatting codes: &lt;c Name&gt;…&lt;/c&gt; colours text in the XNA colour of that name,
    /// &lt;s&gt;…&lt;/s&gt; gives it a drop shadow, &lt;u&gt;…&lt;/u&gt; underlines it. Codes nest.
    /// </summary>
    public class TextFormatter
    {
        /// <summary>
        /// Only colour, shadow and underline codes are recognised. MLEM's default formatter also
        /// reads codes such as bold and italic, but here any other tag is left in the text and
        /// drawn as it is written.
        /// </summary>
        static readonly Regex Code = new Regex(@"<(/?)([csu])(?: ([A-Za-z]+))?>");

        public TokenizedString Tokenize(GenericFont font, string text, TextAlignment alignment = TextAlignment.Left)
        {
            var runs = new List<TokenizedString.Run>();
            var colors = new Stack<Color?>();
            Color? color = null;
            int shadow = 0, underline = 0, start = 0;
            text ??= "";
            foreach (Match match in Code.Matches(text))
            {
                runs.Add(new TokenizedString.Run(text.Substring(start, match.Index - start), color, shadow > 0, underline > 0));
                start = match.Index + match.Length;
                bool closing = match.Groups[1].Value == "/";
                switch (match.Groups[2].Value)
                {
                    case "c" when closing:
                        color = colors.Count > 0 ? colors.Pop() : null;
                        break;
                    case "c":
                        colors.Push(color);
                        PropertyInfo named = typeof(Color).GetProperty(match.Groups[3].Value, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
                        color = named?.GetValue(null) as Color? ?? color;
                        break;
                    case "s":
                        shadow += closing ? -1 : 1;
                        break;
                    case "u":
                        underline += closing ? -1 : 1;
                        break;
                }
            }
            runs.Add(new TokenizedString.Run(text.Substring(start), color, shadow > 0, underline > 0));
            return new TokenizedString(font, runs, alignment);
        }
    }

    /// <summary>Formatted text broken into lines, ready to draw.</summary>
    public class TokenizedString
    {
        internal record Run(string Text, Color? Color, bool Shadow, bool Underline);

        record Segment(Run Style, string Text, float X, float Width);

        static readonly Regex Pieces = new Regex(@"\n| +|[^ \n]+");
        readonly List<Run> _runs;
        readonly List<(List<Segment> Segments, float Width)> _lines = new List<(List<Segment>, float)>();
        TextAlignment _alignment;
        float _lineHeight;
        /// <summary>The width lines were wrapped at (unscaled), 0 when unwrapped.</summary>
        float _wrapWidth;

        /// <summary>Size at scale 1.</summary>
        internal float Width { get; private set; }
        internal float Height => _lines.Count * _lineHeight;

        internal TokenizedString(GenericFont font, List<Run> runs, TextAlignment alignment)
        {
            _runs = runs;
            Wrap(font, float.PositiveInfinity, alignment);
        }

        /// <summary>Re-breaks the lines so the text, drawn at <paramref name="scale"/>, fits in <paramref name="width"/> pixels.</summary>
        public void Split(GenericFont font, float width, float scale, TextAlignment alignment)
        {
            Wrap(font, width / scale, alignment);
        }

        void Wrap(GenericFont font, float width, TextAlignment alignment)
        {
            _alignment = alignment;
            _wrapWidth = float.IsInfinity(width) ? 0 : width;
            _lineHeight = font.LineHeight;
            _lines.Clear();
            var line = new List<Segment>();
            float x = 0;
            bool wrapped = false;
            foreach (Run run in _runs)
            {
                foreach (Match match in Pieces.Matches(run.Text))
                {
                    string piece = match.Value;
                    bool spaces = piece[0] == ' ';
                    if (piece == "\n" || !spaces && x > 0 && x + Measure(font, piece) > width)
                    {
                        _lines.Add((line, x));
                        line = new List<Segment>();
                        x = 0;
                        wrapped = piece != "\n";
                        if (piece == "\n")
                            continue;
                    }
                    if (spaces && x == 0 && wrapped)
                        continue;
                    float pieceWidth = Measure(font, piece);
                    if (line.Count > 0 && line[^1].Style == run)
                        line[^1] = line[^1] with { Text = line[^1].Text + piece, Width = line[^1].Width + pieceWidth };
                    else
                        line.Add(new Segment(run, piece, x, pieceWidth));
                    x += pieceWidth;
                }
            }
            _lines.Add((line, x));
            Width = 0;
            foreach (var (_, lineWidth) in _lines)
                Width = System.Math.Max(Width, lineWidth);
        }

        /// <summary>Width of a piece, trailing and leading spaces included.</summary>
        static float Measure(GenericFont font, string piece) => font.MeasureString("|" + piece + "|").X - font.MeasureString("||").X;

        /// <summary>Draws the lines from <paramref name="position"/> (their top left, or centred in the wrap width).</summary>
        public void Draw(GameTime time, SpriteBatch batch, Vector2 position, GenericFont font, Color color, float scale, float depth)
        {
            for (int i = 0; i < _lines.Count; i++)
            {
                var (segments, lineWidth) = _lines[i];
                float left = _alignment == TextAlignment.Center ? (_wrapWidth - lineWidth) / 2 : 0;
                foreach (Segment segment in segments)
                {
                    Vector2 at = position + new Vector2(left + segment.X, i * _lineHeight) * scale;
                    Color tint = segment.Style.Color.HasValue ? segment.Style.Color.Value * (color.A / 255f) : color;
                    if (segment.Style.Shadow)
                        font.DrawString(batch, segment.Text, at + new Vector2(2 * scale), Color.Black * (tint.A / 255f), 0, Vector2.Zero, scale, SpriteEffects.None, depth);
                    font.DrawString(batch, segment.Text, at, tint, 0, Vector2.Zero, scale, SpriteEffects.None, depth);
                    if (segment.Style.Underline)
                        batch.Draw(Pixel.Get(batch.GraphicsDevice), new Rectangle((int)at.X, (int)(at.Y + (_lineHeight - 2) * scale),
                            (int)(segment.Width * scale), System.Math.Max(1, (int)(2 * scale))), tint);
                }
            }
        }
    }
}
