// Stand-in for the easing library: sine easing.
using System;

namespace BrivaLix
{
    /// <summary>Sine easing curves.</summary>
    public static class Sine
    {
        /// <summary>Slow at both ends: from at t = 0, to at t = 1.</summary>
        public static float EaseInOut(float from, float to, float t) =>
            from + (to - from) * (float)(1 - Math.Cos(Math.PI * t)) / 2;
    }
}
