using UnityEngine;

namespace DravoVik.Core
{
    /// <summary>
    /// A one-dimensional uniform scale. ScaleDistance d scales the rest scale by 1 + d in x and y,
    /// so 0 is the rest size and -1 shrinks it to nothing. Forces push along the local y axis.
    /// </summary>
    public class Scaleable : MonoBehaviour
    {
        [SerializeField]
        private float m_Mass = 1f;

        private float m_ScaleDistance;
        private Vector3? m_RestScale;

        public Transform Transform => transform;

        public float DistanceVelocity { get; set; }

        public float Mass
        {
            get { return m_Mass; }
            set { m_Mass = value; }
        }

        public float ScaleDistance
        {
            get { return m_ScaleDistance; }
            private set
            {
                // The scale at the first change is the rest scale.
                m_RestScale = m_RestScale ?? Transform.localScale;
                m_ScaleDistance = value;
                Transform.localScale = Vector3.Scale(m_RestScale.Value, new Vector3(1 + value, 1 + value, 1));
            }
        }

        /// <summary>
        /// Only the part of the force along the local y axis counts.
        /// </summary>
        public void ApplyForce(Vector2 force)
        {
            DistanceVelocity += Vector2.Dot(force, Transform.up) / Mass;
        }

        public void ApplyVelocity()
        {
            ScaleDistance += DistanceVelocity;
        }
    }
}
