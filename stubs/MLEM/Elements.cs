// Stand-in for MLEM (MLEM.Ui.Elements): written from Decked's calls only; see README.md.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MLEM.Font;
using MLEM.Formatting;
using MLEM.Graphics;
using MLEM.Input;
using MLEM.Textures;
using MLEM.Ui.Style;

namespace MLEM.Ui.Elements
{
    /// <summary>
    /// A node of the UI tree. Sizes of 1 or less are fractions of the parent's child area, larger
    /// ones are pixels. Later children draw over earlier ones.
    /// </summary>
    public class Element
    {
        public delegate void GenericCallback(Element element);

        /// <summary>Runs when the element is pressed; a press on a child without a handler reaches this one.</summary>
        public GenericCallback OnPressed;
        public Vector2 PositionOffset;
        public bool CanBePressed = true;
        /// <summary>Keyboard/gamepad selection; this stand-in has none, so the value has no effect.</summary>
        public bool CanBeSelected = true;

        /// <summary>The size as given; see the class summary for its meaning.</summary>
        public Vector2 Size { get; }
        public bool IsMouseOver { get; private set; }
        public Rectangle DisplayArea { get; private set; }
        public InputHandler Input => System?.Controls.Input;
        public float Scale => 1f;

        internal UiSystem System;
        internal Element Parent;
        internal bool HeightFromChildren;
        readonly Anchor _anchor;
        readonly List<Element> _children = new List<Element>();

        protected Element(Anchor anchor, Vector2 size)
        {
            _anchor = anchor;
            Size = size;
        }

        public T AddChild<T>(T element) where T : Element
        {
            return InsertChild(_children.Count, element);
        }

        internal T InsertChild<T>(int index, T element) where T : Element
        {
            element.Parent = this;
            _children.Insert(index, element);
            if (System != null)
            {
                element.Attach(System);
                System.Layout();
            }
            return element;
        }

        internal void RemoveChild(Element element)
        {
            if (_children.Remove(element))
                element.Parent = null;
        }

        public void RemoveChildren()
        {
            foreach (Element child in _children)
                child.Parent = null;
            _children.Clear();
            System?.Layout();
        }

        public IEnumerable<Element> GetChildren() => _children;

        public IEnumerable<T> GetChildren<T>() where T : Element => _children.OfType<T>();

        /// <summary>The parent's other children, optionally filtered.</summary>
        public IEnumerable<Element> GetSiblings(Func<Element, bool> condition = null) =>
            Parent == null ? Enumerable.Empty<Element>() : Parent._children.Where(e => e != this && (condition == null || condition(e)));

        /// <summary>The child that reaches lowest on screen.</summary>
        public Element GetLowestChild() => _children.MaxBy(e => e.DisplayArea.Bottom);

        /// <summary>Draws the children; subclasses draw their own look first, then call this.</summary>
        public virtual void Draw(GameTime time, SpriteBatch batch, float alpha, SpriteBatchContext context)
        {
            foreach (Element child in _children)
                child.Draw(time, batch, alpha, context);
        }

        internal void Attach(UiSystem system)
        {
            System = system;
            ApplyStyle(system.Style);
            foreach (Element child in _children)
                child.Attach(system);
        }

        /// <summary>Fills the style properties the caller left unset from the system's style.</summary>
        internal virtual void ApplyStyle(UntexturedStyle style)
        {
        }

        /// <summary>The height the element needs at the given width, or null to use its size.</summary>
        internal virtual float? NeededHeight(float width) => null;

        /// <summary>The area the children are laid out in.</summary>
        internal virtual Rectangle ChildArea => DisplayArea;

        /// <summary>Sizes and places this element in its parent's child area, then its children.</summary>
        internal void Layout(Rectangle parent, Element flowPrevious, Element previous)
        {
            var size = new Vector2(Size.X <= 1 ? Size.X * parent.Width : Size.X, Size.Y <= 1 ? Size.Y * parent.Height : Size.Y);
            size.Y = NeededHeight(size.X) ?? size.Y;
            Place(parent, size, flowPrevious, previous);
            LayoutChildren();
            if (HeightFromChildren && _children.Count > 0)
            {
                int padding = ChildArea.Top - DisplayArea.Top;
                int height = _children.Max(c => c.DisplayArea.Bottom) - DisplayArea.Top + padding;
                if (height != DisplayArea.Height)
                {
                    Place(parent, new Vector2(size.X, height), flowPrevious, previous);
                    LayoutChildren();
                }
            }
        }

        internal virtual void LayoutChildren()
        {
            Rectangle area = ChildArea;
            Element previous = null, flowPrevious = null;
            for (int i = 0; i < _children.Count; i++)
            {
                Element child = _children[i];
                int last = i;
                for (int j = i + 1; child.IsInCentreRow && j < _children.Count && (_children[j].IsInCentreRow || _children[j] is VerticalSpace); j++)
                    last = _children[j].IsInCentreRow ? j : last;
                // A run of centre-row siblings with vertical spaces between them is one column;
                // without any, they overlay each other.
                if (child.IsInCentreRow && _children.Skip(i).Take(last - i + 1).Any(c => c is VerticalSpace))
                {
                    LayoutColumn(area, i, last, previous != null && previous._anchor >= Anchor.AutoLeft ? previous.DisplayArea.Bottom : null);
                    previous = _children[last];
                    flowPrevious = _children.Skip(i).Take(last - i + 1).MaxBy(e => e.DisplayArea.Bottom);
                    i = last;
                    continue;
                }
                child.Layout(area, flowPrevious, previous);
                previous = child;
                // Vertical lists flow below top-anchored and flowing siblings only; elements pinned
                // to the bottom stand outside the flow.
                if (child._anchor >= Anchor.AutoLeft || child._anchor <= Anchor.TopRight)
                    flowPrevious = child;
            }
        }

        /// <summary>
        /// Stacks the children first to last (centre-row elements and vertical spaces) as rows:
        /// a vertical space, or a sibling anchored like one already in the row, starts a new row,
        /// and other siblings share one. The column
        /// starts at <paramref name="top"/> (right below a list it continues) or is centred vertically.
        /// </summary>
        void LayoutColumn(Rectangle area, int first, int last, int? top)
        {
            var rows = new List<(int Gap, List<Element> Members)>();
            int gap = 0;
            for (int i = first; i <= last; i++)
            {
                Element child = _children[i];
                child.Layout(area, null, null);
                if (child is VerticalSpace)
                {
                    gap += child.DisplayArea.Height;
                    continue;
                }
                if (gap > 0 || rows.Count == 0 || rows[^1].Members.Any(e => e._anchor == child._anchor))
                    rows.Add((gap, new List<Element>()));
                rows[^1].Members.Add(child);
                gap = 0;
            }
            int y = top ?? area.Center.Y - rows.Sum(r => r.Gap + r.Members.Max(e => e.DisplayArea.Height)) / 2;
            foreach ((int rowGap, List<Element> members) in rows)
            {
                int height = members.Max(e => e.DisplayArea.Height);
                y += rowGap;
                // Each member was placed centred on the parent's middle; move it to the row's middle.
                foreach (Element member in members)
                    member.Move(y + height / 2 - area.Center.Y);
                y += height;
            }
        }

        void Move(int down)
        {
            DisplayArea = new Rectangle(DisplayArea.X, DisplayArea.Y + down, DisplayArea.Width, DisplayArea.Height);
            foreach (Element child in _children)
                child.Move(down);
        }

        bool IsInCentreRow => _anchor >= Anchor.CenterLeft && _anchor <= Anchor.CenterRight;

        void Place(Rectangle parent, Vector2 size, Element flowPrevious, Element previous)
        {
            float x, y;
            switch (_anchor)
            {
                case Anchor.AutoLeft:
                case Anchor.AutoCenter:
                    x = _anchor == Anchor.AutoLeft ? parent.Left : parent.Center.X - size.X / 2;
                    y = flowPrevious?.DisplayArea.Bottom ?? parent.Top;
                    x += PositionOffset.X;
                    y += PositionOffset.Y;
                    break;
                case Anchor.AutoInline:
                case Anchor.AutoInlineIgnoreOverflow:
                    x = previous?.DisplayArea.Right ?? parent.Left;
                    y = previous?.DisplayArea.Top ?? parent.Top;
                    if (_anchor == Anchor.AutoInline && previous != null && x + size.X > parent.Right)
                    {
                        x = parent.Left;
                        y = previous.DisplayArea.Bottom;
                    }
                    x += PositionOffset.X;
                    y += PositionOffset.Y;
                    break;
                default:
                    // Offsets point inwards from the anchored side.
                    int column = (int)_anchor % 3, row = (int)_anchor / 3;
                    x = column == 0 ? parent.Left + PositionOffset.X
                        : column == 1 ? parent.Center.X - size.X / 2 + PositionOffset.X
                        : parent.Right - size.X - PositionOffset.X;
                    y = row == 0 ? parent.Top + PositionOffset.Y
                        : row == 1 ? parent.Center.Y - size.Y / 2 + PositionOffset.Y
                        : parent.Bottom - size.Y - PositionOffset.Y;
                    break;
            }
            DisplayArea = new Rectangle((int)MathF.Round(x), (int)MathF.Round(y), (int)MathF.Round(size.X), (int)MathF.Round(size.Y));
        }

        /// <summary>Marks the elements under the mouse within the clip; notes the innermost hovered scrolling panel.</summary>
        internal void UpdateHover(Point mouse, Rectangle clip, ref Panel scrolled)
        {
            IsMouseOver = clip.Contains(mouse) && DisplayArea.Contains(mouse);
            if (this is Panel { Scrolls: true } panel)
            {
                clip = Rectangle.Intersect(clip, panel.ClipArea);
                if (IsMouseOver)
                    scrolled = panel;
            }
            foreach (Element child in _children)
                child.UpdateHover(mouse, clip, ref scrolled);
        }

        /// <summary>The topmost hovered element with a handler: later children first, then this one.</summary>
        internal Element FindTarget()
        {
            for (int i = _children.Count - 1; i >= 0; i--)
            {
                Element target = _children[i].FindTarget();
                if (target != null)
                    return target;
            }
            return OnPressed != null && IsMouseOver ? this : null;
        }

        /// <summary>Whether the element is centred horizontally in its parent.</summary>
        internal bool IsCentered => _anchor == Anchor.Center || _anchor == Anchor.TopCenter || _anchor == Anchor.BottomCenter || _anchor == Anchor.AutoCenter;
    }

    /// <summary>The scroll position of a scrolling <see cref="Panel"/>.</summary>
    public class ScrollBar
    {
        /// <summary>Pixels scrolled; may be set past <see cref="MaxValue"/>, but the content moves no further than that.</summary>
        public float CurrentValue;
        /// <summary>How far the content reaches below the panel, in pixels.</summary>
        public float MaxValue { get; internal set; }
    }

    /// <summary>A nine-patch framed box; optionally sized by its children or scrolling its overflow.</summary>
    public class Panel : Element
    {
        const int ScrollBarWidth = 8;
        public StyleProp<NinePatch> Texture;
        public StyleProp<Color> DrawColor;
        public float StepPerScroll = 20;
        public readonly ScrollBar ScrollBar = new ScrollBar();
        internal readonly bool Scrolls;

        /// <param name="reserved">accepted for the callers' signature; no effect</param>
        public Panel(Anchor anchor, Vector2 size, Vector2 positionOffset, bool setHeightBasedOnChildren = false, bool scrollOverflow = false, bool reserved = true)
            : base(anchor, size)
        {
            PositionOffset = positionOffset;
            HeightFromChildren = setHeightBasedOnChildren;
            Scrolls = scrollOverflow;
        }

        internal override void ApplyStyle(UntexturedStyle style)
        {
            Texture = Texture.OrDefault(style.PanelTexture);
        }

        /// <summary>Inside the frame (a root panel is the screen and uses all of it), moved up by the scroll.</summary>
        internal override Rectangle ChildArea
        {
            get
            {
                int padding = Parent == null ? 0 : ((NinePatch)Texture)?.Padding ?? 0;
                Rectangle area = DisplayArea;
                area.Inflate(-padding, -padding);
                if (Scrolls)
                {
                    area.Width -= ScrollBarWidth;
                    area.Y -= Scrolled;
                }
                return area;
            }
        }

        int Scrolled => (int)Math.Min(ScrollBar.CurrentValue, ScrollBar.MaxValue);

        /// <summary>The visible part of the child area, which scrolling content is clipped to.</summary>
        internal Rectangle ClipArea
        {
            get
            {
                Rectangle area = ChildArea;
                area.Y += Scrolled;
                return area;
            }
        }

        internal override void LayoutChildren()
        {
            base.LayoutChildren();
            if (Scrolls)
            {
                Rectangle area = ChildArea;
                int bottom = GetChildren().Any() ? GetChildren().Max(c => c.DisplayArea.Bottom) : area.Top;
                ScrollBar.MaxValue = Math.Max(0, bottom - area.Bottom);
            }
        }

        public override void Draw(GameTime time, SpriteBatch batch, float alpha, SpriteBatchContext context)
        {
            batch.Draw(Texture, DisplayArea, DrawColor * alpha, Scale);
            if (!Scrolls)
            {
                base.Draw(time, batch, alpha, context);
                return;
            }
            // Clip the children to the panel while they scroll.
            GraphicsDevice device = batch.GraphicsDevice;
            Rectangle old = device.ScissorRectangle;
            batch.End();
            device.ScissorRectangle = Rectangle.Intersect(old, ClipArea);
            context.Begin(batch);
            base.Draw(time, batch, alpha, context);
            batch.End();
            device.ScissorRectangle = old;
            context.Begin(batch);

            if (ScrollBar.MaxValue > 0)
            {
                UntexturedStyle style = System.Style;
                Rectangle area = ClipArea;
                var track = new Rectangle(area.Right, area.Top, ScrollBarWidth, area.Height);
                int height = Math.Max(20, (int)(track.Height * track.Height / (track.Height + ScrollBar.MaxValue)));
                float progress = MathHelper.Clamp(ScrollBar.CurrentValue / ScrollBar.MaxValue, 0, 1);
                batch.Draw(style.ScrollBarBackground, track, Color.White * alpha, Scale);
                batch.Draw(style.ScrollBarScrollerTexture, new Rectangle(track.X, track.Y + (int)((track.Height - height) * progress), track.Width, height), Color.White * alpha, Scale);
            }
        }
    }

    /// <summary>An invisible container.</summary>
    public class Group : Element
    {
        public Group(Anchor anchor, Vector2 size, bool setHeightBasedOnChildren) : base(anchor, size)
        {
            HeightFromChildren = setHeightBasedOnChildren;
        }
    }

    /// <summary>A vertical gap in a list: full width, the given height.</summary>
    public class VerticalSpace : Element
    {
        public VerticalSpace(int height) : base(Anchor.AutoLeft, new Vector2(1, height))
        {
        }
    }

    /// <summary>Formatted text wrapped at the element's width; its height follows the text.</summary>
    public class Paragraph : Element
    {
        public string Text;
        public StyleProp<GenericFont> RegularFont;
        public StyleProp<Color> TextColor;
        public StyleProp<float> TextScale;
        TokenizedString _tokens;
        (string, GenericFont, float, float) _tokensKey;

        /// <param name="reserved">accepted for the callers' signature; no effect</param>
        public Paragraph(Anchor anchor, float width, string text, bool reserved = false) : base(anchor, new Vector2(width, 0))
        {
            Text = text;
        }

        internal override void ApplyStyle(UntexturedStyle style)
        {
            RegularFont = RegularFont.OrDefault(style.Font);
            TextScale = TextScale.OrDefault(style.TextScale);
        }

        internal override float? NeededHeight(float width) => (Tokens(width)?.Height ?? 0) * (float)TextScale;

        TokenizedString Tokens(float width)
        {
            GenericFont font = RegularFont;
            width = MathF.Round(width);
            if (font == null)
                return null;
            var key = (Text ?? "", font, width, (float)TextScale);
            if (_tokens == null || key != _tokensKey)
            {
                TextAlignment alignment = IsCentered ? TextAlignment.Center : TextAlignment.Left;
                _tokens = new TextFormatter().Tokenize(font, key.Item1, alignment);
                _tokens.Split(font, width, TextScale, alignment);
                _tokensKey = key;
            }
            return _tokens;
        }

        public override void Draw(GameTime time, SpriteBatch batch, float alpha, SpriteBatchContext context)
        {
            Tokens(DisplayArea.Width)?.Draw(time, batch, DisplayArea.Location.ToVector2(), RegularFont, TextColor * alpha, TextScale, 0);
            base.Draw(time, batch, alpha, context);
        }
    }

    /// <summary>A nine-patch button with a caption and an optional formatted tooltip.</summary>
    public class Button : Element
    {
        public StyleProp<NinePatch> Texture;
        public StyleProp<NinePatch> HoveredTexture;
        public StyleProp<NinePatch> DisabledTexture;
        public StyleProp<Color> NormalColor;
        public StyleProp<Color> HoveredColor;
        public StyleProp<Color> DisabledColor;
        /// <summary>A disabled button takes no presses and draws in <see cref="DisabledColor"/>.</summary>
        public bool IsDisabled;
        readonly string _tooltip;
        TokenizedString _tooltipTokens;
        Paragraph _text;

        public Button(Anchor anchor, Vector2 size, string text = null, string tooltipText = null) : base(anchor, size)
        {
            if (text != null)
                Text = new Paragraph(Anchor.Center, 1, text, true);
            _tooltip = tooltipText;
        }

        /// <summary>The caption; assigning one replaces the old caption.</summary>
        public Paragraph Text
        {
            get => _text;
            set
            {
                int index = _text == null ? 0 : GetChildren().ToList().IndexOf(_text);
                if (_text != null)
                    RemoveChild(_text);
                _text = value;
                if (value != null)
                    InsertChild(Math.Max(index, 0), value);
            }
        }

        internal override void ApplyStyle(UntexturedStyle style)
        {
            Texture = Texture.OrDefault(style.ButtonTexture);
            HoveredTexture = HoveredTexture.OrDefault(style.ButtonHoveredTexture);
            NormalColor = NormalColor.OrDefault(Color.White);
            HoveredColor = HoveredColor.OrDefault(Color.LightGray);
            DisabledColor = DisabledColor.OrDefault(Color.Gray);
        }

        public override void Draw(GameTime time, SpriteBatch batch, float alpha, SpriteBatchContext context)
        {
            // A subclass that overrides Draw (DeckedButton) draws its own nine-patch before calling this.
            if (GetType() == typeof(Button))
            {
                NinePatch texture = IsDisabled ? DisabledTexture.OrDefault(Texture) : IsMouseOver ? HoveredTexture.OrDefault(Texture) : Texture;
                StyleProp<Color> color = IsDisabled ? DisabledColor : IsMouseOver ? HoveredColor : NormalColor;
                batch.Draw(texture, DisplayArea, color * alpha, Scale);
            }
            if (_tooltip != null && IsMouseOver)
                System.TooltipButton = this;
            base.Draw(time, batch, alpha, context);
        }

        /// <summary>Draws the tooltip near the mouse, wrapped to the style's tooltip width, kept on screen.</summary>
        internal void DrawTooltip(SpriteBatch batch, Point mouse, Rectangle screen)
        {
            UntexturedStyle style = System.Style;
            if (style.Font == null)
                return;
            if (_tooltipTokens == null)
            {
                _tooltipTokens = new TextFormatter().Tokenize(style.Font, _tooltip);
                _tooltipTokens.Split(style.Font, style.TooltipTextWidth, style.TextScale, TextAlignment.Left);
            }
            const int padding = 8;
            var box = new Rectangle(mouse.X + 16, mouse.Y + 16,
                (int)(_tooltipTokens.Width * style.TextScale) + 2 * padding, (int)(_tooltipTokens.Height * style.TextScale) + 2 * padding);
            box.X = Math.Max(screen.Left, Math.Min(box.X, screen.Right - box.Width));
            box.Y = Math.Max(screen.Top, Math.Min(box.Y, screen.Bottom - box.Height));
            batch.Draw(Pixel.Get(batch.GraphicsDevice), box, Color.Black * 0.85f);
            _tooltipTokens.Draw(null, batch, new Vector2(box.X + padding, box.Y + padding), style.Font, Color.White, style.TextScale, 0);
        }
    }

    /// <summary>A box that shows a checkmark while <see cref="Checked"/>, with a formatted label on its right.</summary>
    public class Checkbox : Element
    {
        /// <summary>Set by the caller's OnPressed handler; the box does not toggle itself.</summary>
        public bool Checked;
        readonly string _label;
        TokenizedString _labelTokens;
        UntexturedStyle _style;

        public Checkbox(Anchor anchor, Vector2 size, string label) : base(anchor, size)
        {
            _label = label;
        }

        internal override void ApplyStyle(UntexturedStyle style)
        {
            _style = style;
            _labelTokens = style.Font == null ? null : new TextFormatter().Tokenize(style.Font, _label);
        }

        public override void Draw(GameTime time, SpriteBatch batch, float alpha, SpriteBatchContext context)
        {
            var box = new Rectangle(DisplayArea.X, DisplayArea.Y, DisplayArea.Height, DisplayArea.Height);
            batch.Draw(_style.CheckboxTexture, box, (IsMouseOver ? Color.LightGray : Color.White) * alpha, Scale);
            if (Checked && _style.CheckboxCheckmark != null)
            {
                Rectangle mark = box;
                mark.Inflate(-box.Width / 6, -box.Height / 6);
                batch.Draw(_style.CheckboxCheckmark.Texture, mark, _style.CheckboxCheckmark.Area, Color.White * alpha);
            }
            _labelTokens?.Draw(time, batch, new Vector2(box.Right + 10, box.Center.Y - _labelTokens.Height * _style.TextScale / 2),
                _style.Font, Color.White * alpha, _style.TextScale, 0);
            base.Draw(time, batch, alpha, context);
        }
    }

    /// <summary>A texture region drawn as large as fits in the element, keeping its aspect ratio, centred.</summary>
    public class Image : Element
    {
        public StyleProp<Color> Color;
        public SpriteEffects ImageEffects;
        readonly TextureRegion _region;

        /// <param name="reserved">accepted for the callers' signature; no effect</param>
        public Image(Anchor anchor, Vector2 size, TextureRegion texture, bool reserved = false) : base(anchor, size)
        {
            _region = texture;
        }

        public override void Draw(GameTime time, SpriteBatch batch, float alpha, SpriteBatchContext context)
        {
            if (_region?.Texture != null && _region.Area.Width > 0 && _region.Area.Height > 0)
            {
                float fit = Math.Min(DisplayArea.Width / (float)_region.Area.Width, DisplayArea.Height / (float)_region.Area.Height);
                int width = (int)MathF.Round(_region.Area.Width * fit), height = (int)MathF.Round(_region.Area.Height * fit);
                var target = new Rectangle(DisplayArea.Center.X - width / 2, DisplayArea.Center.Y - height / 2, width, height);
                batch.Draw(_region.Texture, target, _region.Area, Color * alpha, 0, Vector2.Zero, ImageEffects, 0);
            }
            base.Draw(time, batch, alpha, context);
        }
    }
}
