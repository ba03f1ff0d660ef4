// Stand-in for MonoGame.Extended (MonoGame.Extended.Input): written from Decked's calls only; see README.md.
using System;
using System.Collections.Generic;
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
    /// One device's states over the frames of the running Game. A frame is the game time that one
    /// Update or Draw covers: an Update one step, a Draw every step since the last Draw (a slow
    /// fixed-step game runs several Updates per Draw). The first read in a frame reads the device;
    /// every read in it returns that state beside the state at the frame's start, so a press shows
    /// as an edge in one Update and in the Draw after it. Without a running Game every read is new.
    /// </summary>
    internal class InputHistory<TState> where TState : struct
    {
        // MonoGame keeps the running game and its clock private, hence reflection.
        private static readonly PropertyInfo RunningGame = typeof(Game).GetProperty("Instance", BindingFlags.NonPublic | BindingFlags.Static)
            ?? throw new MissingMemberException(nameof(Game), "Instance");
        private static readonly FieldInfo GameClock = typeof(Game).GetField("_gameTime", BindingFlags.NonPublic | BindingFlags.Instance)
            ?? throw new MissingMemberException(nameof(Game), "_gameTime");

        private readonly Func<TState> _read;
        private readonly List<(TimeSpan Time, TState State)> _reads = new List<(TimeSpan, TState)>();
        private (TimeSpan Total, TimeSpan Elapsed)? _frame;
        private TState _current, _previous;

        internal InputHistory(Func<TState> read)
        {
            _read = read;
        }

        internal (TState Current, TState Previous) Read()
        {
            var game = (Game)RunningGame.GetValue(null);
            var clock = game == null ? null : (GameTime)GameClock.GetValue(game);
            if (clock == null)
            {
                _frame = null;
                (_previous, _current) = (_current, _read());
                return (_current, _previous);
            }

            var frame = (clock.TotalGameTime, clock.ElapsedGameTime);
            if (frame != _frame)
            {
                // A Draw reaches back at most MaxElapsedTime; later reads belong to an earlier game.
                _frame = frame;
                _reads.RemoveAll(r => r.Time > frame.TotalGameTime || r.Time < frame.TotalGameTime - game.MaxElapsedTime);
                int atStart = _reads.FindLastIndex(r => r.Time <= frame.TotalGameTime - frame.ElapsedGameTime);
                _previous = atStart < 0 ? default : _reads[atStart].State;
                _current = _read();
                _reads.Add((frame.TotalGameTime, _current));
            }

            return (_current, _previous);
        }
    }

    public static class KeyboardExtended
    {
        private static readonly InputHistory<KeyboardState> History = new InputHistory<KeyboardState>(Keyboard.GetState);

        public static KeyboardStateExtended GetState()
        {
            var (current, previous) = History.Read();
            return new KeyboardStateExtended(current, previous);
        }
    }

    /// <summary>The frame's keyboard state beside its state at the frame's start.</summary>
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
        private static readonly InputHistory<MouseState> History = new InputHistory<MouseState>(Mouse.GetState);

        public static MouseStateExtended GetState()
        {
            var (current, previous) = History.Read();
            return new MouseStateExtended(current, previous);
        }
    }

    /// <summary>The frame's mouse state beside its state at the frame's start.</summary>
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

        /// <summary>True only in the frame the button was released: down at its start, up now.</summary>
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
