// Stand-in for MonoGame.Extended (MonoGame.Extended.Sprites): written from Decked's calls only; see README.md.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoGame.Extended.TextureAtlases;

namespace MonoGame.Extended.Sprites
{
    /// <summary>A texture cut into equal frames, and named animations over those frames.</summary>
    public class SpriteSheet
    {
        internal SpriteSheet(TextureRegion2D[] frames, Dictionary<string, SpriteSheetAnimation> animations)
        {
            Frames = frames;
            Animations = animations;
        }

        internal TextureRegion2D[] Frames { get; }
        internal Dictionary<string, SpriteSheetAnimation> Animations { get; }
    }

    /// <summary>One animation as written in the sprite-sheet file.</summary>
    internal class SpriteSheetAnimation
    {
        public int[] Frames { get; set; }
        public float FrameDuration { get; set; }
        public bool IsLooping { get; set; }
    }

    /// <summary>
    /// Plays one animation of a sprite sheet at a time. A looping animation plays until replaced;
    /// any other stops on its last frame and then calls its completion callback once.
    /// </summary>
    public class AnimatedSprite
    {
        private readonly SpriteSheet _sheet;
        private SpriteSheetAnimation _animation;
        private Action _onCompleted;
        private int _frame;
        private float _frameTime;
        private bool _finished;

        public AnimatedSprite(SpriteSheet spriteSheet)
        {
            _sheet = spriteSheet;
        }

        /// <summary>The current frame; set by Play.</summary>
        public TextureRegion2D TextureRegion { get; private set; }

        public SpriteEffects Effect { get; set; }

        /// <summary>Starts the named animation from its first frame, replacing any other.</summary>
        public void Play(string name, Action onCompleted = null)
        {
            if (!_sheet.Animations.TryGetValue(name, out _animation))
            {
                throw new KeyNotFoundException($"The sprite sheet has no animation \"{name}\".");
            }

            _onCompleted = onCompleted;
            _frame = 0;
            _frameTime = 0;
            _finished = false;
            TextureRegion = _sheet.Frames[_animation.Frames[0]];
        }

        public void Update(GameTime gameTime)
        {
            if (_animation == null || _finished)
            {
                return;
            }

            _frameTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
            while (_frameTime >= _animation.FrameDuration)
            {
                _frameTime -= _animation.FrameDuration;
                if (_frame + 1 < _animation.Frames.Length || _animation.IsLooping)
                {
                    _frame = (_frame + 1) % _animation.Frames.Length;
                    TextureRegion = _sheet.Frames[_animation.Frames[_frame]];
                    continue;
                }

                // The callback may Play another animation, so nothing here runs after it.
                _finished = true;
                Action onCompleted = _onCompleted;
                _onCompleted = null;
                onCompleted?.Invoke();
                return;
            }
        }
    }
}
