/*
 * Adds a constant downward step to an item's Moveable velocity, then applies it. ApplyDropForce
 * only adds, so repeated calls keep building on whatever velocity the Moveable already holds.
 */
using UnityEngine;

namespace DravoVik.Core
{
    public class Dropper : MonoBehaviour
    {
        [Range(0, 1)]
        [SerializeField]
        private float m_Gravity;

        public Vector2 Gravity
        {
            // A slider value of 0.2 gives (0, −0.2).
            get { return m_Gravity * Vector2.down; }
        }

        public static void ApplyDropForce(IMoveable item, Vector2 gravity)
        {
            Moveable moveable = MoveableUtil.GetMoveable(item);

            if (moveable)
            {
                moveable.Velocity += gravity;
            }
        }

        public void ApplyDropper(IMoveable item)
        {
            Moveable moveable = MoveableUtil.GetMoveable(item);

            if (moveable)
            {
                Dropper.ApplyDropForce(item, Gravity);
                moveable.ApplyVelocity();
            }
        }
    }
}
