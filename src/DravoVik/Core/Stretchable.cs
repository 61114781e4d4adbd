using UnityEngine;

namespace DravoVik.Core
{
    /// <summary>
    /// A one-dimensional stretch along the local y axis. StretchDistance d scales the rest scale by
    /// 1 + d in y and 1 - d in x, so 0 is the rest shape and the range is -1 (flat) to 1 (thin).
    /// </summary>
    public class Stretchable : MonoBehaviour
    {
        [SerializeField]
        private float m_Mass = 1f;

        private float m_StretchDistance;
        private Vector3? m_RestScale;

        public Transform Transform => transform;

        public float DistanceVelocity { get; set; }

        public float Mass
        {
            get { return m_Mass; }
            set { m_Mass = value; }
        }

        public float StretchDistance
        {
            get { return m_StretchDistance; }
            set
            {
                // The scale at the first stretch is the rest scale.
                m_RestScale = m_RestScale ?? Transform.localScale;
                m_StretchDistance = value;
                Transform.localScale = Vector3.Scale(m_RestScale.Value, new Vector3(1 - value, 1 + value, 1));
            }
        }

        /// <summary>
        /// Only the part of the force along the stretch axis counts.
        /// </summary>
        public void ApplyForce(Vector2 force)
        {
            DistanceVelocity += Vector2.Dot(force, Transform.up) / Mass;
        }

        public void ApplyVelocity()
        {
            StretchDistance += DistanceVelocity;
        }
    }
}
