/*
 * Drives a seesaw rig during each spot update and pushes it with outside forces. While enabled it
 * is registered with SpotManager and listens to its SnappingForce, turning each pushed force into
 * torque about the pivot. UpdateDriver damps spin while grabbed, then adds torque from the drag
 * and from the mass held in each socket under the pendulum's gravity. It then runs the pendulum
 * step and clamps the tilt at the stop angle. At the stop, socket contents rising fast enough can
 * be ejected to an escape socket before the bounce, and the docks are updated last. The Grabbable,
 * Pendulum and SnappingForce are found on first use and cached.
 */
using UnityEngine;
using UnityEngine.Events;

using DravoVik.Core;
using DravoVik.Spots;
using DravoVik.Rigs;
using DravoVik.Sockets;


namespace Zoo.Rides
{
    /// Driver
    [RequireComponent(typeof(SnappingForce))]
    public class SeesawDriver : MonoBehaviour, ISpotDriver
    {
        /// <summary>
        /// m_StopAngle is the largest tilt allowed either way, in degrees, compared against the
        /// absolute angle in ApplyAngleStop.
        /// </summary>
        [Header("Stops")]
        [Range(0, 30)] [SerializeField] private float m_StopAngle;
        /// <summary>
        /// Fraction of angular velocity kept, with its sign reversed, when the bar hits a stop.
        /// </summary>
        [Range(0, 1)] [SerializeField] private float m_StopBounce;

        [Header("Dragging")]
        [Range(0, 1)] [SerializeField] private float m_DragStiffness;
        /// <summary>
        /// Applied once per update while grabbed as a multiplier of (1 - m_DragDamping), so 0.2
        /// keeps 80% of the spin each update.
        /// </summary>
        [Range(0, 1)] [SerializeField] private float m_DragDamping; // 1 = no tilt. 0 = minimal damping.

        [Header("Launching")]
        [Range(0, 1)] [SerializeField] private float m_EscapeVelocity; // instead of detecting that a pin just left the socket, it will check if the vertical Velocity of the pin is higher than 0.5 for exemple.
        [Range(0, 1)] [SerializeField] private float m_EscapeVelocityGrabbed; // idem but if the seesaw is grabbed. add a bigger velocity needed to eject. To avoid instant ejection of pieces.
        /// <summary>
        /// Ejection at the stops only happens while this socket is assigned.
        /// </summary>
        [SerializeField] private Socket m_EscapeDest;

        [Header("Docks")]
        [SerializeField] private MoveableDock[] m_Docks;
        
        private Grabbable m_Grabbable;
        private Pendulum m_Pendulum;
        private SnappingForce m_SnappingForce;

        public void UpdateDriver()
        {
            // The torques are added before Pendulum.ApplyPendulum. The angle stop runs after it so
            // that it corrects the angle that step produced, and the docks update last so they
            // follow the final angle.
            ApplyDamping();
            ApplyTorque();
            Pendulum.ApplyPendulum();
            ApplyAngleStop();
            UpdateDocks();
        }

        /// <summary>
        /// Same priority value as the other drivers in this document.
        /// </summary>
        public int DriverPriority => 0;

        // Interals

        private Grabbable Grabbable
        {
            get
            {
                // Searched among this object and its children once, then reused on later calls.
                m_Grabbable = m_Grabbable ?? GetComponentInChildren<Grabbable>();
                return m_Grabbable;
            }
        }

        private Pendulum Pendulum
        {
            get
            {
                m_Pendulum = m_Pendulum ?? GetComponentInChildren<Pendulum>();
                return m_Pendulum;
            }
        }

        private MoveableDock[] Docks => m_Docks;

        private Rotatable Rotatable => Pendulum.Rotatable;

        private SnappingForce SnappingForce
        {
            get
            {
                m_SnappingForce = m_SnappingForce ?? GetComponent<SnappingForce>();
                return m_SnappingForce;
            }
        }

        private void OnEnable()
        {
            SpotManager.Instance.AddDriver(this);

            SubscribeToSnappingForce(SnappingForce);
        }

        private void OnDisable()
        {
            SpotManager.Instance.RemoveDriver(this);

            UnsubscribeFromSnappingForce(SnappingForce);
        }

        private void OnForceAt(Vector2 force, Vector2 point)
        {
            // Lever arm from the pivot to the point where the force acts; z of the 3D cross
            // product is the 2D torque, e.g. r=(1,0), force=(0,-2) gives -2.
            Vector2 r = point - Rotatable.Position;

            // Calulate torque
            float torque = Vector3.Cross(r, force).z;
            Rotatable.ApplyTorque(torque);
        }

        private void SubscribeToSnappingForce(SnappingForce snappingForce)
        {
            // Removing first keeps a repeated enable from adding the handler twice.
            UnsubscribeFromSnappingForce(snappingForce);
            if (snappingForce)
            {
                snappingForce.OnForceAt += OnForceAt;
            }
        }

        private void UnsubscribeFromSnappingForce(SnappingForce snappingForce)
        {
            if (snappingForce)
            {
                snappingForce.OnForceAt -= OnForceAt;
            }
        }

        private void ApplyTorque()
        {
            // Grabbable torque
            Rotatable.ApplyTorque(CalculateTorque(Grabbable));

            // Socket torques
            foreach(Socket socket in SnappingForce.Sockets)
            {
                Rotatable.ApplyTorque(CalculateTorque(socket));
            }
        }

        private void ApplyDamping()
        {
            if (Grabbable.IsGrabbed)
            {
                // Only applied while the bar is held, so free swinging is not slowed by this.
                Rotatable.AngularVelocity *= 1 - Mathf.Clamp01(m_DragDamping);
            }
        }

        private float CalculateTorque(Grabbable grabbable)
        {
            // Grabbable force
            float f = 0;
            // With nothing grabbed the drag adds no torque.
            if (grabbable.IsGrabbed)
            {
                // Figure out how to tilt the bar if the piece is moved away from the center
                Vector2 r = grabbable.TouchPosition - Rotatable.Position;
                Vector2 a = grabbable.GrabOffset;
                // r is the pivot-to-touch vector and a is the grab offset, so r - a is how far the
                // touch has moved from the grabbed point, scaled by stiffness.
                Vector2 d = m_DragStiffness * (r - a);
                // Torque about the pivot of that pull applied at the grab offset.
                f = Vector3.Cross(a, d).z;
            }

            // Return total torque
            return m_DragStiffness * f;
        }

        private float CalculateTorque(Socket socket)
        {
            // Calculate radius
            Vector2 r = socket.Position - Rotatable.Position;

            // Calculate force
            Vector2 f = CalculateMass(socket) * Pendulum.Gravity;

            // torque = cross(r, f)
            return Vector3.Cross(r, f).z;
        }

        private float CalculateMass(Socket socket)
        {
            return socket.NestedChildMass;
        }

        private void ApplyAngleStop()
        {
            // Checked on the absolute angle so both sides share one limit.
            float angle = Mathf.Abs(Rotatable.Degrees);
            if (angle > m_StopAngle)
            {
                // Check for ejections before stopping
                foreach(Socket socket in SnappingForce.Sockets)
                {
                    DetectEscape(socket);
                }

                // Stop rotation
                Rotatable.Degrees = Mathf.Sign(Rotatable.Degrees) * m_StopAngle;
                // For example, angular velocity 3 with bounce 0.5 becomes -1.5.
                Rotatable.AngularVelocity *= -m_StopBounce;
                Rotatable.ApplyVelocity();
            }
        }

        private void DetectEscape(Socket socket)
        {
            if (m_EscapeDest)
            {
                // The grabbed threshold is used while the bar is held.
                float escapeVelocity = Grabbable.IsGrabbed ? m_EscapeVelocityGrabbed : m_EscapeVelocity;

                // A socket without its own Moveable is never ejected from.
                Moveable moveable = socket.GetComponent<Moveable>();
                if (moveable)
                {
                    // Only upward speed counts; the threshold compares the y component alone.
                    if (moveable.Velocity.y > escapeVelocity)
                    {
                        EjectContents(socket, moveable.Velocity);
                    }
                }
            }
        }

        private void EjectContents(Socket socket, Vector2 velocity)
        {
            foreach (ISocketable piece in socket.GetContents())
            {
                // Each piece leaves with the socket's velocity at the moment of the stop, then is
                // moved into the escape socket.
                piece.Moveable.Velocity = velocity;
                m_EscapeDest.Attach(piece);
            }
        }

        private void UpdateDocks()
        {
            // Iterates the serialized array directly, so it must be assigned in the inspector.
            foreach (MoveableDock dock in Docks)
            {
                dock.UpdateDock();
            }
        }

    }
}
