/*
 * Simulates a vertical spring and damper on the attached Moveable. Forces gathered through
 * ApplyForce, including recoil raised by the pipe anchor's OnDidApplyAnchor event, build up
 * between calls and keep only their vertical part. Each UpdateSuspension call turns them into one
 * step of motion and then clears them, so it must be called once per simulation step. The body's
 * local height is held between m_LowerLimit and m_UpperLimit.
 */
using System;
using UnityEngine;

using DravoVik.Core;

namespace DravoVik.Spots.Vehicles {
    [RequireComponent(typeof(Moveable))]
    public class VehicleSuspension: MonoBehaviour {
        [Header("Motion Limits")]
        [Range(0, 1)]
        [SerializeField]
        private float m_UpperLimit = default(float);

        [Range(-1, 0)]
        [SerializeField]
        private float m_LowerLimit = default(float);

        [Header("Motion Response")]
        [Range(0, 100)]
        [SerializeField]
        private float m_Mass = default(float);

        [Header("Spring")]
        [Range(0, 1)]
        [SerializeField]
        private float m_Stiffness = default(float);

        [Range(0, 1)]
        [SerializeField]
        private float m_Damping = default(float);

        [Header("Passenger Weight")]
        [Range(0, 1)]
        [SerializeField]
        private float m_Gravity = default(float);

        [Header("Pipe Recoil")]
        [SerializeField]
        private VehiclePipeSocketAnchor m_PipeAnchor = default(VehiclePipeSocketAnchor);

        [Range(0, 10)]
        [SerializeField]
        private float m_Recoil = default(float);

        private Moveable m_Body = default(Moveable);

        public Moveable Body {
            get {
                m_Body = m_Body ?? GetComponent<Moveable>();

                return m_Body;
            }
        }

        /// <summary>
        /// Points straight down, with length m_Gravity.
        /// </summary>
        public Vector2 Gravity {
            get {
                return m_Gravity * Vector2.down;
            }
        }

        /// <summary>
        /// Sum of the forces applied since the last UpdateSuspension; only its y component is ever
        /// nonzero.
        /// </summary>
        private Vector2 ExternalForce {
            get;
            set;
        }

        private VehiclePipeSocketAnchor PipeAnchor {
            get {
                return m_PipeAnchor;
            }
        }

        public void ApplyForce(Vector2 force) {
            ExternalForce += Vector2.Scale(force, Vector2.up);
        }

        public void UpdateSuspension() {
            // The old local velocity loses a share set by damping, then gains the external force
            // less the spring pull toward local zero, divided by mass. Example: damping 0.2,
            // velocity.y 0.1, stiffness 0.5, position.y 0.2, no force, mass 2 gives 0.08 + (0 -
            // 0.1) / 2 = 0.03.
            Vector2 Velocity = (1 - m_Damping) * Body.LocalVelocity + (ExternalForce - m_Stiffness * Body.LocalPosition) / m_Mass;
            Vector2 Position = Body.LocalPosition + Velocity;
            
            // Only y is clamped; x passes through unchanged.
            if (Position.y < m_LowerLimit) {
                Position.y = m_LowerLimit;
            }

            if (Position.y > m_UpperLimit) {
                Position.y = m_UpperLimit;
            }

            // Velocity is taken again from the clamped position, so a step that would pass a limit
            // stops exactly at it and carries no overshoot into the next step.
            Body.LocalVelocity = Position - Body.LocalPosition;
            Body.ApplyVelocity();

            // Cleared so each applied force acts in one step only.
            ExternalForce = Vector2.zero;
        }

        private void OnEnable() {
            SubscribeToAnchor(PipeAnchor);
        }

        private void OnDisable() {
            UnsubscribeFromAnchor(PipeAnchor);
        }

        private void OnAnchor(VehiclePipeSocketAnchor anchor) {
            // The push opposes the anchor's Moveable velocity and is scaled by m_Recoil;
            // ApplyForce then keeps only its vertical part.
            ApplyForce(-m_Recoil * anchor.Moveable.Velocity);
        }

        private void SubscribeToAnchor(VehiclePipeSocketAnchor anchor) {
            // Removing first keeps a second enable from adding the handler twice.
            UnsubscribeFromAnchor(anchor);

            // With no anchor assigned, no recoil is ever received.
            if (anchor) {
                anchor.OnDidApplyAnchor += OnAnchor;
            }
        }

        private void UnsubscribeFromAnchor(VehiclePipeSocketAnchor anchor) {
            if (anchor) {
                anchor.OnDidApplyAnchor -= OnAnchor;
            }
        }
    }
}
