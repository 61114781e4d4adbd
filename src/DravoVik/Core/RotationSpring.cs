/*
 * Runs a spring on a Rotatable's angle. ApplySpring damps the spin, pushes LinearVelocity by the
 * arc-length displacement from RestAngle, then integrates. ApplyForce and ApplyTorque pass a push
 * to the Rotatable, then compare the spring energy with the energy of resting at RotationLimit,
 * and shrink linear velocity when it is higher. That limit is recomputed on every read, so changes
 * to Stiffness or RotationLimit take effect at once.
 */
using UnityEngine;
using CalterelUtils;

namespace DravoVik.Core
{
    /// <summary>
    /// Pulls a Rotatable back toward a rest angle and, after external pushes,
    /// caps the energy so the swing never passes RotationLimit.
    /// </summary>
    public class RotationSpring : MonoBehaviour, IForceable, ITorqueable
    {
        [SerializeField]
        private Rotatable m_Rotatable;

        [Range(0, 1)]
        [SerializeField]
        private float m_Stiffness;

        [Range(0, 1)]
        [SerializeField]

        private float m_Damping;

        [Range(-180, 180)]
        [SerializeField]
        private float m_RestAngle;

        [Range(0, 180)]
        [SerializeField]
        private float m_RotationLimit;

        [SerializeField]
        private bool m_GlobalRestAngle;
        
        private float m_EnergyLimit;

        public Rotatable Rotatable
        {
            get {
                m_Rotatable = m_Rotatable ?? GetComponentInParent<Rotatable>();
                return m_Rotatable;
            }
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

        public float RestAngle
        {
            get { return m_RestAngle; }
            set { m_RestAngle = value; }
        }

        public bool GlobalRestAngle
        {
            get { return m_GlobalRestAngle; }
        }

        public float RotationLimit
        {
            get { return m_RotationLimit; }
            set { m_RotationLimit = value; }
        }

        private float EnergyLimit
        {
            get { return CalculateEnergyLimit(); }
        }

        public static void ApplyDamping(Rotatable rotatable, float damping)
        {
            if (rotatable)
            {
                rotatable.AngularVelocity *= 1 - Mathf.Clamp01(damping);
            }
        }

        public static void ApplySpringForce(Rotatable rotatable, float stiffness, float restAngle, bool global = false)
        {
            if (rotatable)
            {
                // With global set, the angle comes from GlobalDegrees; otherwise it comes from the
                // local Degrees.
                var angle = global ? rotatable.GlobalDegrees : rotatable.Degrees;
                float displacement = CalculateDisplacement(angle, restAngle, rotatable.Length);
                Vector2 force = stiffness * displacement * Rotatable.CalculateTangentVector(rotatable.RadialVector.normalized);
                // The push runs along the tangent of the normalized radial vector, scaled by
                // stiffness and displacement. Dividing by Mass makes heavier bodies change speed
                // less.
                rotatable.LinearVelocity -= force / rotatable.Mass;
            }
        }

        public static void ApplyEnergyLimit(Rotatable rotatable, float stiffness, float restAngle, float energyLimit, bool global = false)
        {
            if (rotatable)
            {
                var angle = global ? rotatable.GlobalDegrees : rotatable.Degrees;
                float displacement = CalculateDisplacement(angle, restAngle, rotatable.Length);
                Vector2 velocity = rotatable.LinearVelocity;
                float energy = CalculateEnergy(displacement, velocity, stiffness);

                // Only velocity is scaled, by sqrt(limit/energy). Energy 8 against a limit of 2
                // halves the velocity and quarters the motion term, while the displacement term
                // stays as it was.
                if (energy > energyLimit)
                {
                    rotatable.LinearVelocity *= Mathf.Sqrt(energyLimit / energy);
                }
            }
        }

        public static float CalculateDisplacement(float angle, float restAngle, float radius)
        {
            // Converts the wrapped degree difference to radians and multiplies by radius, giving a
            // distance along the arc. A wrapped difference of 90° on radius 2 gives π ≈ 3.14.
            return MathUtil.WrappedAngle(angle - restAngle) * Mathf.Deg2Rad * radius;
        }

        public static float CalculateEnergy
            (float displacement, Vector2 velocity, float stiffness)
        {
            // Half of stiffness × displacement² plus speed², with mass treated as 1 in the motion
            // term.
            return 0.5f * (stiffness * displacement * displacement + velocity.sqrMagnitude);
        }

        public void ApplySpring() {
            if (this.Rotatable) {
                ApplyDamping(this.Rotatable, Damping);
                ApplySpringForce(this.Rotatable, Stiffness, RestAngle, GlobalRestAngle);
                Rotatable.ApplyVelocity();
            }
        }
        
        public void ApplyEnergyLimit() {
            // A missing Rotatable (radius 0) or a Stiffness of 0 makes this zero, which skips the
            // cap entirely.
            if (EnergyLimit > 0) {
                ApplyEnergyLimit(
                    this.Rotatable, Stiffness, RestAngle, EnergyLimit, GlobalRestAngle);
            }
        }

        public void ApplyForce(Vector2 force) {
            if (this.Rotatable) {
                // The cap runs right after the push, so the new velocity is checked before any
                // later ApplySpring call.
                this.Rotatable.ApplyForce(force);
                this.ApplyEnergyLimit();
            }
        }

        public void ApplyTorque(float torque) {
            if (this.Rotatable) {
                this.Rotatable.ApplyTorque(torque);
                this.ApplyEnergyLimit();
            }
        }

        private float CalculateEnergyLimit()
        {
            // Without a Rotatable the radius is 0, so the limit is 0. RotationLimit 90°, radius 2
            // and stiffness 0.5 give a displacement of π and a limit of 0.5 × 0.5 × π² ≈ 2.47.
            float radius = this.Rotatable ? this.Rotatable.Length : 0;
            float displacement = CalculateDisplacement(RotationLimit, 0, radius);
            Vector2 velocity = Vector2.zero;
            return CalculateEnergy(displacement, velocity, Stiffness);
        }
    }
}
