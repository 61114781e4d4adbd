/*
 * Turns touch drags on the swing into rotation. On enable it turns off every child 2D collider and
 * subscribes to the seat's Grabbable and to each child DetachOnPluck. It tracks currently held
 * grabbables in a set, releasing any other one when a new grab starts. UpdateDragger adds, for
 * each held grabbable, the angle its touch has turned around the target's pivot to the swing's
 * current angle. It clamps the sum to SwingDriver.AngleLimit and stores it in the virtual target.
 * It then sets the swing's angular velocity to m_Response times the radian gap, so the swing eases
 * toward the drag.
 */
using UnityEngine;

using DravoVik.Core;
using DravoVik.Sockets;

using System;
using System.Collections.Generic;

namespace Zoo.Spots.Rides
{
    public class SwingDragger : MonoBehaviour
    {
        /// Driver
        [SerializeField] public SwingDriver SwingDriver;

        /// Rotatable
        [SerializeField] private Rotatable m_Rotatable; // The actual Rotatable on the swing
        [SerializeField] private Rotatable m_Target; // A virtual target that adds a slight delay after dragging
        
        /// Grabbable
        [SerializeField] private Grabbable m_Grabbable;
        
        [Range(0, 1)]
        [SerializeField] private float m_Response; // Sets the target's angularVelocity towards the rotatable when the swing is dragged.
        [Range(0, 1)]
        [SerializeField] private float m_Damping;
        
        /// Internal
        private DetachOnPluck[] m_Plucks;
        /// <summary>
        /// Grabbables currently held; the swing counts as grabbed while this is non-empty.
        /// </summary>
        private HashSet<Grabbable> m_ActiveGrabbables;
        [SerializeField] public Transform CollisionPoint;
        
        public void UpdateDragger()
        {
            DragAngular();
        }
        
        public bool IsGrabbed => ActiveGrabbables.Count > 0;

        public Grabbable Grabbable => m_Grabbable;

        private HashSet<Grabbable> ActiveGrabbables => m_ActiveGrabbables = m_ActiveGrabbables ?? new HashSet<Grabbable>();
        private Rotatable Rotatable => m_Rotatable;
        private Rotatable Target => m_Target;
        private DetachOnPluck[] Plucks => m_Plucks = m_Plucks ?? GetComponentsInChildren<DetachOnPluck>();

        private void OnEnable()
        {
            // Runs on every enable; no code here turns the colliders back on.
            DisableColliders();

            SubscribeToGrabbable(Grabbable);
            foreach (DetachOnPluck pluck in Plucks)
            {
                SubscribeToPluck(pluck);

            }
        }

        private void OnDisable()
        {
            UnsubscribeFromGrabbable(Grabbable);
            foreach (DetachOnPluck pluck in Plucks)
            {
                UnsubscribeFromPluck(pluck);
            }
        }

        // Grabbables

        private void OnGrab(Grabbable grabbable, PelneTra.Touch touch)
        {
            // Release other grabbables so only one drags at a time
            var grabbables = new List<Grabbable>(ActiveGrabbables);
            foreach(Grabbable g in grabbables)
            {
                if (g != grabbable)
                {
                    g.Release(g.Touch);
                }
            }

            // A HashSet ignores a grabbable that is already present.
            ActiveGrabbables.Add(grabbable);
        }

        private void OnRelease(Grabbable grabbable, PelneTra.Touch touch)
        {
            ActiveGrabbables.Remove(grabbable);
        }

        private void OnDetach(Socket socket, ISocketable piece)
        {
            // When a plucked piece is about to leave its socket, its grabbable stops counting as a
            // drag; the touch is not needed, so null is passed.
            OnRelease(GrabbableUtil.GetGrabbable(piece), null);
        }

        private void SubscribeToGrabbable(Grabbable grabbable)
        {
            // Removing first prevents duplicate handlers after repeated enables.
            UnsubscribeFromGrabbable(grabbable);
            if (grabbable)
            {
                grabbable.OnGrab += OnGrab;
                grabbable.OnRelease += OnRelease;
            }
        }

        private void UnsubscribeFromGrabbable(Grabbable grabbable)
        {
            if (grabbable)
            {
                grabbable.OnGrab -= OnGrab;
                grabbable.OnRelease -= OnRelease;
            }
        }

        // Plucks

        private void SubscribeToPluck(DetachOnPluck pluck)
        {
            UnsubscribeFromPluck(pluck);
            if (pluck)
            {
                pluck.OnGrab += OnGrab;
                pluck.OnRelease += OnRelease;
                // Each pluck's Socket must be set, since it is dereferenced here.
                pluck.Socket.OnWillDetach += OnDetach;
            }
        }

        private void UnsubscribeFromPluck(DetachOnPluck pluck)
        {
            if (pluck)
            {
                pluck.OnGrab -= OnGrab;
                pluck.OnRelease -= OnRelease;
                pluck.Socket.OnWillDetach -= OnDetach;
            }
        }

        // Dragging

        // Only works on Angular value
        private void DragAngular()
        {
            if (IsGrabbed)
            {
                // Starts from the swing's real angle, so the target is re-derived from it every
                // update rather than accumulating.
                float degrees = Rotatable.Degrees;
                foreach (Grabbable grabbable in ActiveGrabbables)
                {
                    // The grabbed point on the piece; from and to are measured from the target's
                    // pivot, so the added angle is how far the touch has turned the grab point
                    // around it.
                    Vector2 grabPosition = grabbable.Position + grabbable.GrabOffset;
                    Vector2 origin = Target.Position;
                    Vector2 from = grabPosition - origin;
                    Vector2 to = grabbable.TouchPosition - origin;
                    degrees += CalterelUtils.MathUtil.SignedAngle(from, to);
                }
                // For example, swing at 10 degrees plus a 15 degree drag gives 25, clamped to 20
                // when AngleLimit is 20.
                float clampedDegrees = ClampedAngle(degrees);

                Target.Degrees = clampedDegrees;
                // With target 20 degrees (0.349 rad), swing 10 degrees (0.175 rad) and response
                // 0.5, the angular velocity becomes about 0.087.
                Rotatable.AngularVelocity = m_Response * (Target.Radians - Rotatable.Radians);
            }
        }
        
        // -max <= x <= max
        private float ClampedAngle(float angle)
        {
            // Keeps the sign and caps the magnitude, so -35 with a limit of 20 becomes -20, and 0
            // stays 0.
            return Mathf.Sign(angle) * Mathf.Min(Mathf.Abs(angle), SwingDriver.AngleLimit);
        }
        
        private void DisableColliders()
        {
            Collider2D[] colliders = GetComponentsInChildren<Collider2D>();
            foreach (Collider2D collider in colliders)
            {
                collider.enabled = false;
            }
        }
    }
}
