using System;
using UnityEngine;

namespace DravoVik.Core
{
    /// <summary>
    /// A body that moves in steps: Velocity is a displacement per step and ApplyVelocity adds it to
    /// the position. Position reads and writes the transform at once, keeping its z.
    /// </summary>
    public class Moveable : MonoBehaviour
    {
        private Vector2 m_AppliedVelocity;

        public event Action<Moveable, Vector2> OnDidMove;
        public event Action<Moveable, Moveable> OnDidMoveInHierarchy;
        public event Action<Moveable, Vector2> OnDidAccelerate;

        public Transform Transform => transform;

        public Vector2 Velocity { get; set; }

        public Vector2 Position
        {
            get { return Transform.position; }
            set
            {
                Vector3 position = Transform.position;
                Transform.position = new Vector3(value.x, value.y, position.z);
                NotifyDidMove(value - (Vector2)position);
            }
        }

        public Vector2 LocalPosition
        {
            get { return Transform.localPosition; }
            set
            {
                Vector2 position = Position;
                Transform.localPosition = new Vector3(value.x, value.y, Transform.localPosition.z);
                NotifyDidMove(Position - position);
            }
        }

        /// <summary>
        /// The same velocity in the parent's space.
        /// </summary>
        public Vector2 LocalVelocity
        {
            get { return Transform.parent ? (Vector2)Transform.parent.InverseTransformVector(Velocity) : Velocity; }
            set { Velocity = Transform.parent ? (Vector2)Transform.parent.TransformVector(value) : value; }
        }

        /// <summary>
        /// A change from the last applied velocity is an acceleration of this body and of everything
        /// it carries, so it is sent down the hierarchy like TriggerAccelerationEvent.
        /// </summary>
        public void ApplyVelocity()
        {
            Vector2 acceleration = Velocity - m_AppliedVelocity;
            m_AppliedVelocity = Velocity;
            Position += Velocity;

            if (acceleration != Vector2.zero)
            {
                TriggerAccelerationEvent(this, acceleration);
            }
        }

        /// <summary>
        /// Keeps the world pose; null moves it to the scene root.
        /// </summary>
        public void SetParent(Transform parent)
        {
            if (parent != Transform.parent)
            {
                Transform.SetParent(parent, true);

                foreach (Moveable moveable in GetComponentsInChildren<Moveable>())
                {
                    if (moveable.OnDidMoveInHierarchy != null)
                    {
                        moveable.OnDidMoveInHierarchy(moveable, this);
                    }
                }
            }
        }

        public static void TriggerAccelerationEvent(Moveable target, Vector2 acceleration)
        {
            foreach (Moveable moveable in target.GetComponentsInChildren<Moveable>())
            {
                if (moveable.OnDidAccelerate != null)
                {
                    moveable.OnDidAccelerate(moveable, acceleration);
                }
            }
        }

        private void NotifyDidMove(Vector2 delta)
        {
            if (OnDidMove != null && delta != Vector2.zero)
            {
                OnDidMove(this, delta);
            }
        }
    }
}
