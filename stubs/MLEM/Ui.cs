// Stand-in for MLEM (MLEM.Ui, MLEM.Input): written from Decked's calls only; see README.md.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MLEM.Graphics;
using MLEM.Input;
using MLEM.Ui.Elements;
using MLEM.Ui.Style;

namespace MLEM.Ui
{
    /// <summary>Where an element sits in its parent; Auto* anchors follow the previous sibling.</summary>
    public enum Anchor
    {
        TopLeft, TopCenter, TopRight, CenterLeft, Center, CenterRight, BottomLeft, BottomCenter, BottomRight,
        /// <summary>Below the previous sibling, at the left.</summary>
        AutoLeft,
        /// <summary>Below the previous sibling, centred.</summary>
        AutoCenter,
        /// <summary>Right of the previous sibling, wrapping to a new line when it does not fit.</summary>
        AutoInline,
        /// <summary>Right of the previous sibling, never wrapping.</summary>
        AutoInlineIgnoreOverflow
    }

    /// <summary>The input a <see cref="UiSystem"/> reads.</summary>
    public class UiControls
    {
        public readonly InputHandler Input;

        internal UiControls(InputHandler input)
        {
            Input = input;
        }
    }

    /// <summary>
    /// Holds named root elements, lays them out in the viewport, reads the mouse each update
    /// (hover, presses, wheel scrolling) and draws the element trees on request.
    /// </summary>
    public class UiSystem : GameComponent
    {
        public readonly UiControls Controls;
        internal readonly UntexturedStyle Style;
        internal Button TooltipButton;
        readonly List<Element> _roots = new List<Element>();
        Element _pressTarget;

        /// <param name="inputHandler">the input to read (updated by this system each frame), or null for a new one</param>
        /// <param name="reserved">accepted for the callers' signature; no effect</param>
        public UiSystem(Game game, UntexturedStyle style, InputHandler inputHandler, bool reserved) : base(game)
        {
            Style = style;
            Controls = new UiControls(inputHandler ?? new InputHandler());
        }

        /// <param name="name">names the root for the caller; nothing looks roots up by name here</param>
        public void Add(string name, Element root)
        {
            _roots.Add(root);
            root.Attach(this);
            Layout();
        }

        /// <summary>The back buffer's area, which the roots are laid out in.</summary>
        Rectangle Screen => Game.GraphicsDevice.PresentationParameters.Bounds;

        internal void Layout()
        {
            foreach (Element root in _roots)
                root.Layout(Screen, null, null);
        }

        public override void Update(GameTime gameTime)
        {
            InputHandler input = Controls.Input;
            input.Update();
            Layout();
            Point mouse = input.MousePosition;
            Panel scrolled = null;
            foreach (Element root in _roots)
                root.UpdateHover(mouse, Screen, ref scrolled);
            if (scrolled != null && input.ScrollDelta != 0)
            {
                scrolled.ScrollBar.CurrentValue = MathHelper.Clamp(
                    scrolled.ScrollBar.CurrentValue - input.ScrollDelta / 120f * scrolled.StepPerScroll, 0, scrolled.ScrollBar.MaxValue);
                Layout();
            }

            bool down = input.IsMouseButtonDown(MouseButton.Left) && !input.WasMouseButtonDown(MouseButton.Left);
            bool up = !input.IsMouseButtonDown(MouseButton.Left) && input.WasMouseButtonDown(MouseButton.Left);
            if (down)
                _pressTarget = FindTarget();
            if (down && !input.InvertPressBehavior || up && input.InvertPressBehavior)
            {
                Element target = FindTarget();
                if (target != null && target == _pressTarget && target.CanBePressed && !(target is Button { IsDisabled: true }))
                    target.OnPressed(target);
            }
            if (up)
                _pressTarget = null;
        }

        Element FindTarget()
        {
            for (int i = _roots.Count - 1; i >= 0; i--)
            {
                Element target = _roots[i].FindTarget();
                if (target != null)
                    return target;
            }
            return null;
        }

        protected override void OnEnabledChanged(object sender, System.EventArgs args)
        {
            _pressTarget = null;
            Controls.Input.Restart();
            Panel none = null;
            foreach (Element root in _roots)
                root.UpdateHover(new Point(int.MinValue), Rectangle.Empty, ref none);
            base.OnEnabledChanged(sender, args);
        }

        /// <summary>Draws every root (enabled or not) and the hovered tooltip, in a batch of its own.</summary>
        public void Draw(GameTime time, SpriteBatch batch)
        {
            Layout();
            var context = new SpriteBatchContext();
            GraphicsDevice device = batch.GraphicsDevice;
            device.ScissorRectangle = device.Viewport.Bounds;
            TooltipButton = null;
            context.Begin(batch);
            foreach (Element root in _roots)
                root.Draw(time, batch, 1f, context);
            TooltipButton?.DrawTooltip(batch, Controls.Input.MousePosition, device.Viewport.Bounds);
            batch.End();
        }
    }
}

namespace MLEM.Input
{
    public enum MouseButton
    {
        Left
    }

    /// <summary>Mouse state of this frame and the one before.</summary>
    public class InputHandler
    {
        /// <summary>When true a press fires as the button is released over the element, not as it goes down.</summary>
        public bool InvertPressBehavior;
        MouseState _now, _before;
        bool _started;

        internal Point MousePosition => _now.Position;
        internal int ScrollDelta => _now.ScrollWheelValue - _before.ScrollWheelValue;

        /// <summary>Reads the mouse; the first read after a <see cref="Restart"/> sees no change.</summary>
        internal void Update()
        {
            _before = _now;
            _now = Mouse.GetState();
            if (!_started)
                _before = _now;
            _started = true;
        }

        internal void Restart()
        {
            _started = false;
        }

        public bool IsMouseButtonDown(MouseButton button) => _now.LeftButton == ButtonState.Pressed;

        internal bool WasMouseButtonDown(MouseButton button) => _before.LeftButton == ButtonState.Pressed;
    }
}
