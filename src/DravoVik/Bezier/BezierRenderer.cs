using UnityEngine;

namespace DravoVik.Bezier
{
    /// <summary>
    /// A cubic Bezier curve in local space: it runs from Start to End, pulled toward the two
    /// handles.
    /// </summary>
    public class BezierRenderer : MonoBehaviour
    {
        [SerializeField]
        private Vector2 m_Start;

        [SerializeField]
        private Vector2 m_StartHandle;

        [SerializeField]
        private Vector2 m_EndHandle;

        [SerializeField]
        private Vector2 m_End;

        /// <summary>
        /// The point at t, from 0 (Start) to 1 (End).
        /// </summary>
        public Vector2 PointAt(float t)
        {
            float s = 1f - t;

            return s * s * s * m_Start
                + 3f * s * s * t * m_StartHandle
                + 3f * s * t * t * m_EndHandle
                + t * t * t * m_End;
        }

        /// <summary>
        /// The curve's derivative at t, turned into world space as the curve is turned; not
        /// normalized.
        /// </summary>
        public Vector2 TangentAt(float t)
        {
            float s = 1f - t;

            return transform.TransformVector(3f * s * s * (m_StartHandle - m_Start)
                + 6f * s * t * (m_EndHandle - m_StartHandle)
                + 3f * t * t * (m_End - m_EndHandle));
        }
    }
}
