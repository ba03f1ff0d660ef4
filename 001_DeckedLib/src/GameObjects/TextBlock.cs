/*
 * Carries what is needed to draw one piece of text: the string, colour, position, BitmapFont and
 * scale, plus an index. TextOffset can only be set inside its assembly.
 */
using Decked.Lib.Misc;
using MLEM.Font;
using MLEM.Formatting;
using Newtonsoft.Json;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoGame.Extended.TextureAtlases;
using System;
using MonoGame.Extended.BitmapFonts;

namespace Decked.Lib.GameObjects
{
    public class TextBlock
    {
        public string Text { get; set; }
        public Color Color { get; set; }
        public int Index { get; set; }
        public Vector2 Position { get; set; }
        public BitmapFont Font { get; set; }
        public float Scale { get; set; }
        public string TextOffset { get; internal set; }
    }
}
