/*
 * Builds interpolation delegates from a chosen curve. A base in-curve is either used as is or
 * wrapped into its out or in-out form, and the returned delegate scales the curve's output onto
 * the range from start to end.
 */
using System;

namespace CookGame.Scripts.Misc
{
    /// <summary>
    /// Easing curves by name: each maps value in 0..1 to a point between start and end.
    /// </summary>
    public static class EasingFunction
    {
        public enum Ease
        {
            Linear,
            EaseInQuad,
            EaseOutQuad,
            EaseInOutQuad,
            EaseInCubic,
            EaseOutCubic,
            EaseInOutCubic,
            EaseInSine,
            EaseOutSine,
            EaseInOutSine,
            EaseInBack,
            EaseOutBack
        }

        public delegate float Function(float start, float end, float value);

        public static Function GetEasingFunction(Ease ease)
        {
            Func<float, float> quad = t => t * t, cubic = t => t * t * t;
            Func<float, float> sine = t => 1 - MathF.Cos(t * MathF.PI / 2);
            // Overshoots below 0 before rising, by the usual 1.70158 factor.
            Func<float, float> back = t => t * t * (2.70158f * t - 1.70158f);
            // Linear, and any value not listed, falls to the identity curve.
            var curve = ease switch
            {
                Ease.EaseInQuad => quad,
                Ease.EaseOutQuad => Out(quad),
                Ease.EaseInOutQuad => InOut(quad),
                Ease.EaseInCubic => cubic,
                Ease.EaseOutCubic => Out(cubic),
                Ease.EaseInOutCubic => InOut(cubic),
                Ease.EaseInSine => sine,
                Ease.EaseOutSine => Out(sine),
                Ease.EaseInOutSine => InOut(sine),
                Ease.EaseInBack => back,
                Ease.EaseOutBack => Out(back),
                _ => t => t
            };
            // Example: start 10, end 20 and EaseInQuad at value 0.5 give 10 + 10 × 0.25 = 12.5.
            return (start, end, value) => start + (end - start) * curve(value);
        }

        /// <summary>
        /// Mirrors the in-curve: out-quad at 0.5 gives 1 - 0.25 = 0.75.
        /// </summary>
        private static Func<float, float> Out(Func<float, float> easeIn) => t => 1 - easeIn(1 - t);

        /// <summary>
        /// Runs the in-curve at double speed over each half, mirrored in the second half. With
        /// quad, t 0.25 gives 0.25 / 2 = 0.125, and at 0.5 both branches give 0.5.
        /// </summary>
        private static Func<float, float> InOut(Func<float, float> easeIn) => t => t < 0.5f ? easeIn(2 * t) / 2 : 1 - easeIn(2 - 2 * t) / 2;
    }
}
