// Stand-in for MonoGame.Extended (MonoGame.Extended.Tweening): written from Decked's calls only; see README.md.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Microsoft.Xna.Framework;

namespace MonoGame.Extended.Tweening
{
    /// <summary>Runs tweens; each Update advances them and writes their members.</summary>
    public class Tweener
    {
        private readonly List<Tween> _tweens = new List<Tween>();

        /// <summary>
        /// Moves the member (a float or Vector2 field or property) from its current value to
        /// toValue over duration seconds.
        /// </summary>
        public Tween TweenTo<TTarget, TMember>(TTarget target, Expression<Func<TTarget, TMember>> member, TMember toValue, float duration)
            where TTarget : class
        {
            TMember from = member.Compile()(target);
            var value = Expression.Parameter(typeof(TMember));
            var write = Expression.Lambda<Action<TTarget, TMember>>(Expression.Assign(member.Body, value), member.Parameters[0], value).Compile();
            var lerp = Lerp<TMember>();
            var tween = new Tween(progress => write(target, progress >= 1 ? toValue : lerp(from, toValue, progress)), duration);
            _tweens.Add(tween);
            return tween;
        }

        public void Update(float elapsedSeconds)
        {
            _tweens.RemoveAll(tween => tween.Advance(elapsedSeconds));
        }

        private static Func<T, T, float, T> Lerp<T>()
        {
            if (typeof(T) == typeof(float))
            {
                return (Func<T, T, float, T>)(object)new Func<float, float, float, float>((a, b, t) => a + (b - a) * t);
            }

            if (typeof(T) == typeof(Vector2))
            {
                return (Func<T, T, float, T>)(object)new Func<Vector2, Vector2, float, Vector2>(Vector2.Lerp);
            }

            throw new NotSupportedException($"Cannot tween a {typeof(T).Name}.");
        }
    }

    /// <summary>One running tween; linear unless given an easing.</summary>
    public class Tween
    {
        private readonly Action<float> _apply;
        private readonly float _duration;
        private Func<float, float> _easing = EasingFunctions.Linear;
        private float _elapsed;

        internal Tween(Action<float> apply, float duration)
        {
            _apply = apply;
            _duration = duration;
        }

        public Tween Easing(Func<float, float> easing)
        {
            _easing = easing;
            return this;
        }

        /// <summary>Writes the member for the new time; true once it holds the final value.</summary>
        internal bool Advance(float elapsedSeconds)
        {
            _elapsed += elapsedSeconds;
            bool done = _elapsed >= _duration;
            _apply(done ? 1 : _easing(_elapsed / _duration));
            return done;
        }
    }

    public static class EasingFunctions
    {
        public static float Linear(float t) => t;

        /// <summary>Reaches 1 early, then dips below it three times, each dip smaller.</summary>
        public static float BounceOut(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1 / d)
            {
                return n * t * t;
            }

            if (t < 2 / d)
            {
                t -= 1.5f / d;
                return n * t * t + 0.75f;
            }

            if (t < 2.5f / d)
            {
                t -= 2.25f / d;
                return n * t * t + 0.9375f;
            }

            t -= 2.625f / d;
            return n * t * t + 0.984375f;
        }
    }
}
