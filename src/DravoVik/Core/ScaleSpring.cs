/*
 * Drives a Scaleable's ScaleDistance toward RestOffset. ApplySpring scales DistanceVelocity by the
 * damping factor, subtracts stiffness × displacement / Mass, then integrates. ApplyForce hands a
 * push to the Scaleable, then trims DistanceVelocity when the spring energy exceeds the energy of
 * sitting still at ScaleLimit from the rest offset. The limit is recomputed on every read.
 */
using UnityEngine;
using UnityEngine.Events;

namespace DravoVik.Core
{    
    /// <summary>
    /// A one-dimensional spring on ScaleDistance, with damping and an energy cap
    /// derived from ScaleLimit.
    /// </summary>
    public class ScaleSpring : MonoBehaviour, IForceable
    {
        [SerializeField]
        private Scaleable m_Scaleable;

        [Range(0, 1)]
        [SerializeField]
        private float m_Stiffness;

        [Range(0, 1)]
        [SerializeField]

        private float m_Damping;

        [Range(-1, 1)]
        [SerializeField]
        private float m_RestOffset;

        [Range(0, 1)]
        [SerializeField]
        private float m_ScaleLimit;
        
        private float m_EnergyLimit;

        public Scaleable Scaleable
        {
            get { 
                // Looks up the parent Scaleable only while none is stored, then keeps it.
                m_Scaleable = m_Scaleable ?? GetComponentInParent<Scaleable>();
                return m_Scaleable;
            }
        }

        public float RestOffset
        {
            get { return m_RestOffset; }
            set { m_RestOffset = value; }
        }

        public float Stiffness
        {
            get { return m_Stiffness; }
            set { m_Stiffness = value; }
        }

        public float Damping
        {
            get { return m_Damping; }
            set { m_Damping = value; }
        }

        public float ScaleLimit
        {
            get { return m_ScaleLimit; }
            set { m_ScaleLimit = value; }
        }

        private float EnergyLimit
        {
            get { return CalculateEnergyLimit(); }
        }

        public static void ApplyDamping(
            Scaleable scaleable, float damping)
        {
            if (scaleable)
            {
                // Keeps 1 − clamp01(damping) of the velocity, so damping 0.25 leaves 75%.
                scaleable.DistanceVelocity *= 1 - Mathf.Clamp01(damping);
            }
        }

        public static void ApplySpringForce(
            Scaleable scaleable, float stiffness, float restOffset)
        {
            if (scaleable)
            {
                // Displacement is measured from RestOffset, so that offset is the point of zero
                // force. ScaleDistance 0.5, RestOffset 0.2, stiffness 0.3 and Mass 2 give a force
                // of 0.09 and lower velocity by 0.045.
                float displacement = scaleable.ScaleDistance - restOffset;
                float force = stiffness * displacement;
                scaleable.DistanceVelocity -= force / scaleable.Mass;
            }
        }

        public static void ApplySpringLimit(Scaleable scaleable, 
                                            float stiffness, 
                                            float restOffset, 
                                            float energyLimit)
        {
            if (scaleable)
            {
                float displacement = scaleable.ScaleDistance - restOffset;
                float velocity = scaleable.DistanceVelocity;
                float energy = CalculateEnergy(displacement, velocity, stiffness);

                if (energy > energyLimit)
                {
                    // Scaling velocity by sqrt(limit/energy) multiplies the velocity term by
                    // limit/energy, and leaves the displacement term unchanged.
                    scaleable.DistanceVelocity *= Mathf.Sqrt(energyLimit / energy);
                }
            }
        }
        
        public static float CalculateEnergy(
            float displacement, float velocity, float stiffness)
        {
            return 0.5f
                * (stiffness * displacement * displacement + velocity * velocity);
        }
        
        public void ApplyEnergyLimit() {
            // A Stiffness or ScaleLimit of 0 makes the limit 0 and skips the cap.
            if (EnergyLimit > 0) {
                ApplySpringLimit(
                    this.Scaleable, Stiffness, RestOffset, EnergyLimit);
            }
        }

        public void ApplyForce(Vector2 force) {
            if (this.Scaleable) {
                this.Scaleable.ApplyForce(force);
                // The cap is checked straight after the push, before any later ApplySpring call.
                ApplyEnergyLimit();
            }
        }
        
        public void ApplySpring()
        {
            if (this.Scaleable)
            {
                ApplyDamping(this.Scaleable, Damping);
                ApplySpringForce(this.Scaleable, Stiffness, RestOffset);
                Scaleable.ApplyVelocity();
            }
        }

        private float CalculateEnergyLimit()
        {
            // ScaleLimit is treated as the largest displacement from RestOffset. ScaleLimit 0.4
            // with stiffness 0.5 gives a limit of 0.5 × 0.5 × 0.16 = 0.04.
            float displacement = ScaleLimit;
            float velocity = 0;
            return CalculateEnergy(displacement, velocity, Stiffness);
        }
    }
}
