// Stand-in for the Monocle engine that LD30 is written against, which the project does not
// hold: only what the game calls, written from its calls. See README.
using System;
using Microsoft.Xna.Framework;

namespace Monocle
{
    /// <summary>
    /// Random numbers, angles in radians and vector helpers.
    /// </summary>
    public static class Calc
    {
        public const float DegToRad = MathHelper.Pi / 180f;

        public static Random Random = new Random();

        public static float NextFloat(this Random random, float max)
        {
            return (float)random.NextDouble() * max;
        }

        public static float NextAngle(this Random random)
        {
            return random.NextFloat(MathHelper.TwoPi) - MathHelper.Pi;
        }

        public static float Range(this Random random, float min, float max)
        {
            return min + random.NextFloat(max - min);
        }

        public static T Choose<T>(this Random random, params T[] choices)
        {
            return choices[random.Next(choices.Length)];
        }

        public static float Approach(float value, float target, float maxMove)
        {
            return value > target ? Math.Max(value - maxMove, target) : Math.Min(value + maxMove, target);
        }

        /// <summary>
        /// Moves at most maxMove along the straight line to target.
        /// </summary>
        public static Vector2 Approach(Vector2 value, Vector2 target, float maxMove)
        {
            Vector2 toTarget = target - value;
            return toTarget.Length() <= maxMove ? target : value + Vector2.Normalize(toTarget) * maxMove;
        }

        public static float Angle(this Vector2 vector)
        {
            return (float)Math.Atan2(vector.Y, vector.X);
        }

        /// <summary>
        /// The signed turn from a to b, within -Pi..Pi.
        /// </summary>
        public static float AngleDiff(float a, float b)
        {
            float diff = (b - a) % MathHelper.TwoPi;
            if (diff > MathHelper.Pi)
            {
                diff -= MathHelper.TwoPi;
            }
            else if (diff < -MathHelper.Pi)
            {
                diff += MathHelper.TwoPi;
            }
            return diff;
        }

        /// <summary>
        /// Turns from angle toward target the short way round, by at most maxMove.
        /// </summary>
        public static float AngleApproach(float angle, float target, float maxMove)
        {
            float diff = AngleDiff(angle, target);
            return Math.Abs(diff) <= maxMove ? target : angle + Math.Sign(diff) * maxMove;
        }

        public static Vector2 AngleToVector(float angle, float length)
        {
            return new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * length;
        }

        public static Vector2 Perpendicular(Vector2 vector)
        {
            return new Vector2(-vector.Y, vector.X);
        }

        public static Vector2 Rotate(Vector2 vector, float angle)
        {
            return AngleToVector(vector.Angle() + angle, vector.Length());
        }

        /// <summary>
        /// The vector scaled to length, or the fallback times length for a zero vector.
        /// </summary>
        public static Vector2 SafeNormalize(this Vector2 vector, Vector2 fallback, float length)
        {
            return vector == Vector2.Zero ? fallback * length : Vector2.Normalize(vector) * length;
        }

        public static Vector2 SafeNormalize(this Vector2 vector, float length)
        {
            return vector.SafeNormalize(Vector2.Zero, length);
        }

        public static Vector2 SafeNormalize(this Vector2 vector)
        {
            return vector.SafeNormalize(Vector2.Zero, 1);
        }
    }

    /// <summary>
    /// Easing curves: each maps 0..1 to a value that is 0 at 0 and 1 at 1.
    /// </summary>
    public static class Ease
    {
        public static readonly Easer CubeIn = t => t * t * t;
        public static readonly Easer CubeOut = Invert(CubeIn);
        public static readonly Easer CubeInOut = Follow(CubeIn, CubeOut);
        public static readonly Easer BackIn = t => t * t * (2.70158f * t - 1.70158f);
        public static readonly Easer BackOut = Invert(BackIn);
        public static readonly Easer BigBackIn = t => t * t * (4f * t - 3f);
        public static readonly Easer BigBackOut = Invert(BigBackIn);
        public static readonly Easer BounceIn = Invert(BounceOut);

        private static Easer Invert(Easer easer)
        {
            return t => 1 - easer(1 - t);
        }

        private static Easer Follow(Easer first, Easer second)
        {
            return t => t <= 0.5f ? first(t * 2) / 2 : second(t * 2 - 1) / 2 + 0.5f;
        }

        private static float BounceOut(float t)
        {
            if (t < 1 / 2.75f)
            {
                return 7.5625f * t * t;
            }
            if (t < 2 / 2.75f)
            {
                t -= 1.5f / 2.75f;
                return 7.5625f * t * t + 0.75f;
            }
            if (t < 2.5f / 2.75f)
            {
                t -= 2.25f / 2.75f;
                return 7.5625f * t * t + 0.9375f;
            }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }
    }

    /// <summary>
    /// A quadratic curve from begin to end pulled toward control.
    /// </summary>
    public class Bezier
    {
        private Vector2 begin, end, control;

        public Bezier(Vector2 begin, Vector2 end, Vector2 control)
        {
            this.begin = begin;
            this.end = end;
            this.control = control;
        }

        public Vector2 GetPoint(float t)
        {
            float u = 1 - t;
            return u * u * begin + 2 * u * t * control + t * t * end;
        }
    }
}
