/*
 * Scales a Moveable's velocity down by a clamped damping factor on each call; for example, 0.2
 * turns (10, 0) into (8, 0).
 */
using DravoVik.Core;
using UnityEngine;

namespace DravoVik.Panning
{
    public class PanDamper : MonoBehaviour
    {
        [SerializeField][Range(0f, 1f)] private float m_Damping;

        public void ApplyDamping(Moveable moveable)
        {
            moveable.Velocity *= 1f - Damping;
        }

        public float Damping => Mathf.Clamp01(m_Damping);
    }
}
