// Stand-in for MonoGame.Extended (MonoGame.Extended.Input): written from Decked's calls only; see README.md.
using System;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace MonoGame.Extended.Input
{
    public enum MouseButton
    {
        Left
    }

    /// <summary>
    /// Tells when a device's reads belong to a new frame, so every GetState() in one frame
    /// returns the same snapshot and edges compare against the previous frame only.
    /// </summary>
    internal static class InputFrame
    {
        // A frame is one update of the running Game, its Draw included; MonoGame keeps the game and its update clock private, hence reflection.
        private static readonly PropertyInfo RunningGame = typeof(Game).GetProperty("Instance", BindingFlags.NonPublic | BindingFlags.Static)
            ?? throw new MissingMemberException(nameof(Game), "Instance");
        private static readonly FieldInfo UpdateClock = typeof(Game).GetField("_gameTime", BindingFlags.NonPublic | BindingFlags.Instance)
            ?? throw new MissingMemberException(nameof(Game), "_gameTime");

        /// <summary>True on a device's first read in a frame; every read is new when no Game runs.</summary>
        internal static bool IsNew(ref TimeSpan? lastFrame)
        {
            var game = (Game)RunningGame.GetValue(null);
            TimeSpan? frame = game == null ? null : ((GameTime)UpdateClock.GetValue(game)).TotalGameTime;
            bool isNew = frame == null || frame != lastFrame;
            lastFrame = frame;
            return isNew;
        }
    }

    public static class KeyboardExtended
    {
        private static KeyboardState _previous, _current;
        private static TimeSpan? _lastFrame;

        public static KeyboardStateExtended GetState()
        {
            if (InputFrame.IsNew(ref _lastFrame))
            {
                _previous = _current;
                _current = Keyboard.GetState();
            }

            return new KeyboardStateExtended(_current, _previous);
        }
    }

    /// <summary>This frame's keyboard state beside the previous frame's.</summary>
    public readonly struct KeyboardStateExtended
    {
        private readonly KeyboardState _current, _previous;

        internal KeyboardStateExtended(KeyboardState current, KeyboardState previous)
        {
            _current = current;
            _previous = previous;
        }

        public bool IsKeyDown(Keys key) => _current.IsKeyDown(key);

        /// <summary>True only in the frame the key went down.</summary>
        public bool WasKeyJustDown(Keys key) => _current.IsKeyDown(key) && _previous.IsKeyUp(key);
    }

    public static class MouseExtended
    {
        private static MouseState _previous, _current;
        private static TimeSpan? _lastFrame;

        public static MouseStateExtended GetState()
        {
            if (InputFrame.IsNew(ref _lastFrame))
            {
                _previous = _current;
                _current = Mouse.GetState();
            }

            return new MouseStateExtended(_current, _previous);
        }
    }

    /// <summary>This frame's mouse state beside the previous frame's.</summary>
    public readonly struct MouseStateExtended
    {
        private readonly MouseState _current, _previous;

        internal MouseStateExtended(MouseState current, MouseState previous)
        {
            _current = current;
            _previous = previous;
        }

        public Point Position => _current.Position;

        /// <summary>Cumulative since the game started.</summary>
        public int ScrollWheelValue => _current.ScrollWheelValue;

        public ButtonState LeftButton => _current.LeftButton;

        public bool IsButtonDown(MouseButton button) => Button(_current, button) == ButtonState.Pressed;

        /// <summary>True only in the frame the button was released: down last frame, up now.</summary>
        public bool WasButtonJustUp(MouseButton button)
        {
            return Button(_previous, button) == ButtonState.Pressed && Button(_current, button) == ButtonState.Released;
        }

        private static ButtonState Button(MouseState state, MouseButton button) => button switch
        {
            MouseButton.Left => state.LeftButton,
            _ => throw new ArgumentOutOfRangeException(nameof(button))
        };
    }
}
