using System;

namespace XPunk.Core.Tweens
{
    /// <summary>
    /// Easing curves for Tween: each maps 0..1 to a value that is 0 at t = 0 and 1 at t = 1.
    /// </summary>
    public static class Ease
    {
        private const float BACK = 1.70158f;

        /// <summary>
        /// Pulls back below 0 before rushing to 1.
        /// </summary>
        public static float backIn(float t)
        {
            return t * t * ((BACK + 1) * t - BACK);
        }

        /// <summary>
        /// Fast at the start, slowing down to 1.
        /// </summary>
        public static float cubeOut(float t)
        {
            t--;
            return 1 + t * t * t;
        }

        /// <summary>
        /// Slow at both ends, fastest in the middle.
        /// </summary>
        public static float cubeInOut(float t)
        {
            return t < 0.5f ? 4 * t * t * t : 1 + 4 * (float)Math.Pow(t - 1, 3);
        }
    }
}
