/*
 * When the Moveable sits outside PanBounds and is not held, a spring pulls it back. Velocity still
 * heading outward is capped to a fraction of the bleed left before the limit, and velocity heading
 * back is damped.
 */
using DravoVik.Core;
using UnityEngine;

namespace DravoVik.Panning
{
    // Allows a limited overdrag and snaps back into place upon release.
    public class PanLimiter : MonoBehaviour
    {
        [SerializeField] private PanBounds m_Bounds;
        [SerializeField] private Moveable m_Moveable;
        [SerializeField] private Grabbable m_Grabbable; // Optional.

        [SerializeField][Range(0f, 1f)] private float m_SpringStiffness;
        [SerializeField][Range(0f, 1f)] private float m_SpringDamping;
        [SerializeField][Range(0f, 1f)] private float m_BleedStepLimit;

        public void ApplyLimiter()
        {
            if (IsGrabbed) // Currently being grabbed.
            {
                return;
            }

            var bleed = Bounds.GetBleed(Moveable.Position);

            if (bleed == Vector2.zero) // No bleed.
            {
                return;
            }

            // Example: bleed (3, 0), stiffness 0.5 and velocity (4, 0) give (2.5, 0). With limit 5
            // the remaining bleed is 2, and a step limit of 0.5 caps the velocity to (1, 0).
            Moveable.Velocity -= m_SpringStiffness * bleed;

            var bleedDot = Vector2.Dot(Moveable.Velocity, bleed);

            if (bleedDot > 0f) // Bleeding.
            {
                Moveable.Velocity = Vector2.ClampMagnitude(Moveable.Velocity,
                    Bounds.GetBleedRemaining(Moveable.Position).magnitude * m_BleedStepLimit);
            }
            else
            {
                // A zero dot product, as with zero velocity, also lands here.
                Moveable.Velocity *= 1f - m_SpringDamping;
            }
        }

        private PanBounds Bounds => m_Bounds = m_Bounds
            ?? GetComponent<PanBounds>();
        private bool IsGrabbed => m_Grabbable ? m_Grabbable.IsGrabbed : false;
        private Moveable Moveable => m_Moveable = m_Moveable
            ?? GetComponentInChildren<Moveable>();
    }
}
