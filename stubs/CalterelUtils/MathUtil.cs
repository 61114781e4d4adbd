// Stand-in for the utils library: angle and sign helpers.
using UnityEngine;

namespace CalterelUtils
{
    /// <summary>Angle and sign helpers.</summary>
    public static class MathUtil
    {
        /// <summary>The same angle in (-180, 180] degrees.</summary>
        public static float WrappedAngle(float degrees)
        {
            float angle = degrees % 360f;
            return angle > 180f ? angle - 360f : angle <= -180f ? angle + 360f : angle;
        }

        /// <summary>Degrees from one vector to the other, counter-clockwise positive.</summary>
        public static float SignedAngle(Vector2 from, Vector2 to) =>
            WrappedAngle((Mathf.Atan2(to.y, to.x) - Mathf.Atan2(from.y, from.x)) * Mathf.Rad2Deg);

        /// <summary>1 or -1 with even odds.</summary>
        public static float RandomSign() => Random.value < 0.5f ? -1f : 1f;
    }
}
