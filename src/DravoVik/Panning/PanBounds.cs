/*
 * Measures how far a point lies outside a horizontal range, ignoring y, and how that overshoot
 * (bleed) compares with a fixed bleed limit.
 */
using UnityEngine;

namespace DravoVik.Panning
{
    public class PanBounds : MonoBehaviour
    {
        [SerializeField][Range(-1000f, 0f)] private float m_MarginLeft;
        [SerializeField][Range(0f, 1000f)] private float m_MarginRight;

        [SerializeField][Range(0f, 10f)] private float m_BleedLimit;

        public Vector2 GetBleed(Vector2 point)
        {
            var bleed = Vector2.zero;

            // The left edge sits at x = -m_MarginRight and the right edge at x = -m_MarginLeft.
            // With 10 and -10 these are -10 and 10, so x 13 gives (3, 0), x -12 gives (-2, 0) and
            // a point inside gives zero.
            var bleedLeft = Vector2.Scale(point, Vector2.right) - MarginLeft;
            var bleedRight = Vector2.Scale(point, Vector2.right) - MarginRight;

            if (bleedLeft.x < 0f)
            {
                bleed = bleedLeft;
            }
            if (bleedRight.x > 0f)
            {
                bleed = bleedRight;
            }

            return bleed;
        }

        public Vector2 GetBleedRemaining(Vector2 point)
        {
            var bleed = GetBleed(point);

            // Bleed 3 with limit 5 leaves (2, 0); zero bleed gives zero.
            return bleed.normalized * m_BleedLimit - bleed;
        }

        public Vector2 GetOverbleed(Vector2 point)
        {
            var bleed = GetBleed(point);

            // Only the part past the limit: bleed 7 with limit 5 gives (2, 0).
            return bleed - Vector2.ClampMagnitude(bleed, m_BleedLimit);
        }

        public Vector2 MarginLeft => m_MarginRight * Vector2.left;
        public Vector2 MarginRight => m_MarginLeft * Vector2.left;
    }
}
