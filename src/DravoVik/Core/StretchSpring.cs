/*
 * Treats a Stretchable's StretchDistance as a damped spring around RestOffset. ApplySpring damps
 * DistanceVelocity, subtracts stiffness × displacement / Mass from it, then integrates. ApplyForce
 * hands a push to the Stretchable, then compares 0.5 × (stiffness × displacement² + velocity²)
 * with the same energy taken at StretchLimit and zero velocity, shrinking velocity when it is
 * higher. The limit is recomputed from current values on every read.
 */
using UnityEngine;
using UnityEngine.Events;

namespace DravoVik.Core
{    
    /// <summary>
    /// Mirrors ScaleSpring on StretchDistance. A spring, damping and an energy cap
    /// are derived from StretchLimit.
    /// </summary>
    public class StretchSpring : MonoBehaviour, IForceable
    {
        [SerializeField]
        private Stretchable m_Stretchable;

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
        private float m_StretchLimit;
        
        private float m_EnergyLimit;

        public Stretchable Stretchable
        {
            get { 
                // Finds the parent Stretchable only while the field is empty, and stores it for
                // later calls.
                m_Stretchable = m_Stretchable ?? GetComponentInParent<Stretchable>();
                return m_Stretchable;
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

        public float StretchLimit
        {
            get { return m_StretchLimit; }
            set { m_StretchLimit = value; }
        }

        private float EnergyLimit
        {
            get { return CalculateEnergyLimit(); }
        }

        public static void ApplyDamping(
            Stretchable stretchable, float damping)
        {
            if (stretchable)
            {   
                // Damping 1 zeroes the velocity; values outside 0–1 are clamped first.
                stretchable.DistanceVelocity *= 1 - Mathf.Clamp01(damping);
            }
        }

        public static void ApplySpringForce(
            Stretchable stretchable, float stiffness, float restOffset)
        {
            if (stretchable)
            {   
                // StretchDistance 0.1, RestOffset −0.2, stiffness 0.5 and Mass 1 give a
                // displacement of 0.3 and lower velocity by 0.15.
                float displacement = stretchable.StretchDistance - restOffset;
                float force = stiffness * displacement;
                
                stretchable.DistanceVelocity -= force / stretchable.Mass;
            }
        }

        public static void ApplySpringLimit(Stretchable stretchable, 
                                            float stiffness, 
                                            float restOffset, 
                                            float energyLimit)
        {
            if (stretchable)
            {    
                float displacement = stretchable.StretchDistance - restOffset;
                float velocity = stretchable.DistanceVelocity;
                float energy = CalculateEnergy(displacement, velocity, stiffness);

                if (energy > energyLimit)
                {
                    // Energy 0.09 against a limit of 0.01 scales velocity by 1/3. The velocity
                    // term drops to a ninth while the displacement term stays.
                    stretchable.DistanceVelocity *= Mathf.Sqrt(energyLimit / energy);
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
            // A zero limit, from a Stiffness or StretchLimit of 0, turns the cap off. A missing
            // Stretchable is passed on and ignored by ApplySpringLimit.
            if (EnergyLimit > 0) {
                ApplySpringLimit(
                    this.Stretchable, Stiffness, RestOffset, EnergyLimit);
            }
        }

        public void ApplyForce(Vector2 force) {
            if (this.Stretchable) {
                // The cap is checked straight after the push, before any later ApplySpring call.
                this.Stretchable.ApplyForce(force);
                ApplyEnergyLimit();
            }
        }

        public void ApplySpring()
        {
            if (this.Stretchable)
            {
                ApplyDamping(this.Stretchable, Damping);
                ApplySpringForce(this.Stretchable, Stiffness, RestOffset);
                Stretchable.ApplyVelocity();
            }
        }
        
        private float CalculateEnergyLimit()
        {
            // StretchLimit is a displacement from RestOffset; 0.2 with stiffness 1 gives a limit
            // of 0.02.
            float displacement = StretchLimit;
            float velocity = 0;
            return CalculateEnergy(displacement, velocity, Stiffness);
        }
    }
}
