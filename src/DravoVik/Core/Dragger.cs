/*
 * Steers an item toward the touch holding it. CalculateDragVelocity turns the gap between the
 * touch point and the grabbed point into a velocity. ApplyDragger zeroes frozen axes, writes the
 * result to the item's Moveable and applies it. DecayGrabOffset shrinks the grab offset faster the
 * faster the item moves. An item with no Grabbable gets zero drag velocity, and one with no
 * Moveable is left untouched.
 */
using UnityEngine;

namespace DravoVik.Core
{
    public class Dragger : MonoBehaviour
    {
        [SerializeField]
        public bool FreezeX;
        [SerializeField]
        public bool FreezeY;

        [Range(0, 1)]
        [SerializeField]
        private float m_Stiffness;

        [Range(0, 1)]
        [SerializeField]
        private float m_GrabOffsetDecayRate;

        /// <summary>
        /// Returns clamped stiffness times (touch − position − offset). With stiffness 0.5, touch
        /// (4,0), position (0,0) and offset (1,0), the result is (1.5,0).
        /// </summary>
        public static Vector2 CalculateDragVelocity
            (IDraggable item, float stiffness)
        {
            Vector2 velocity = Vector2.zero;

            Grabbable grabbable = GrabbableUtil.GetGrabbable(item);

            if (grabbable)
            {
                velocity = Mathf.Clamp01(stiffness) *
                    (grabbable.TouchPosition - grabbable.Position -
                        grabbable.GrabOffset);
            }

            return velocity;
        }

        public float Stiffness
        {
            get { return m_Stiffness; }
        }

        public void ApplyDragger(IDraggable item)
        {
            Moveable moveable = MoveableUtil.GetMoveable(item);

            if (moveable)
            {
                Vector2 velocity = CalculateDragVelocity(item, Stiffness);

                if (FreezeX)
                {
                    velocity.x = 0;
                }

                if (FreezeY)
                {
                    velocity.y = 0;
                }

                moveable.Velocity = velocity;
                moveable.ApplyVelocity();
            }
        }

        public void DecayGrabOffset(IDraggable item)
        {
            Grabbable grabbable = GrabbableUtil.GetGrabbable(item);
            Moveable moveable = MoveableUtil.GetMoveable(item);

            if (grabbable && moveable)
            {
                // Each call keeps 1 − clamp01(speed × rate) of the offset. Speed 2 with rate 0.25
                // keeps half, and any speed of 1/rate or more zeroes it.
                grabbable.GrabOffset *= 1 - Mathf.Clamp01(moveable.Velocity.magnitude * m_GrabOffsetDecayRate);
            }
        }
    }
}
