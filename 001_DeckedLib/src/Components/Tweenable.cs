/*
 * Internal component that animates its own properties with a MonoGame.Extended Tweener. The
 * Vector2 constructor tweens Position from start to end with bounce-out easing, and only for
 * DamageNumbers. The float constructor tweens Alpha linearly, and only for FadeToBlack. For any
 * other type no tween is made and the values stay at their defaults. Update must be called with
 * each frame's GameTime; without it the values never change.
 */
using System.Linq.Expressions;
using Artemis.Interface;
using Decked.Lib.Enums;
using Microsoft.Xna.Framework;
using MonoGame.Extended;
using MonoGame.Extended.Tweening;

namespace Decked.Lib.Components
{
    class Tweenable : IComponent
    {
        public string Moniker => "Tweenable";
        public Vector2 Position { get; set; }
        public Vector2 Size { get; set; }
        public float Alpha { get; set; }
        private readonly Tweener _tweener = new Tweener();
        public TweenableTypes TweenableType;

        public Tweenable(TweenableTypes tweenableType, Vector2 start, Vector2 end, float duration)
        {
            TweenableType = tweenableType;

            if (tweenableType == TweenableTypes.DamageNumbers)
            {
                Position = start;
                // Position is set to start first so the tween runs from there, e.g. start (0,0),
                // end (0,-40) over 1 second bounces up to (0,-40).
                _tweener.TweenTo(this, me => me.Position, end, duration).Easing(EasingFunctions.BounceOut);
            }
        }

        public Tweenable(TweenableTypes tweenableType, float start, float end, float duration)
        {
            TweenableType = tweenableType;

            if (tweenableType == TweenableTypes.FadeToBlack)
            {
                Alpha = start;
                _tweener.TweenTo(this, me => me.Alpha, end, duration).Easing(EasingFunctions.Linear);
            }
        }

        public void Update(GameTime gameTime)
        {
            // Advances every tween by the frame's elapsed seconds.
            _tweener.Update(gameTime.GetElapsedSeconds());
        }
    }
}
