/*
 * Swings a body: ApplyPendulum runs the static helpers on the Rotatable found among the parents.
 * CalculateEnergy measures height energy plus motion energy for a given end point and velocity.
 */
using UnityEngine;
using UnityEngine.Events;

namespace DravoVik.Core
{    
    /// <summary>
    /// Each step applies damping, then adds gravity as linear velocity, then
    /// integrates.
    /// </summary>
    public class Pendulum : MonoBehaviour
    {
        [SerializeField]
        private Rotatable m_Rotatable;

        [Range(0, 1)]
        [SerializeField]
        private float m_Gravity;

        [Range(0, 1)]
        [SerializeField]
        private float m_Damping;

        public Vector2 Gravity
        {
            get { return m_Gravity * Vector2.down; }
        }

        public Rotatable Rotatable
        {
            get {
                // The parent lookup runs only while no Rotatable is stored, and the result is kept
                // in the field for later calls.
                m_Rotatable = m_Rotatable ?? GetComponentInParent<Rotatable>();
                return m_Rotatable;
            }
        }

        public static void ApplyDamping(Rotatable rotatable, float damping)
        {
            if (rotatable)
            {
                // Keeps 1 − clamp01(d) of the spin on each call: 0.1 leaves 90%, and 1 stops it.
                rotatable.AngularVelocity *= 1 - Mathf.Clamp01(damping);
            }
        }

        public static void ApplyGravity(Rotatable rotatable, Vector2 gravity)
        {
            if (rotatable)
            {
                rotatable.LinearVelocity += gravity;
            }
        }

        public static float CalculateEnergy
            (float gravity, Vector2 endPoint, Vector2 linearVelocity)
        {
            float magnitudeRadius = endPoint.magnitude;
            
            // This is the cosine of the angle between endPoint and straight down. (0,−2) gives 1
            // and a height of 0, while (2,0) gives 0 and a height of |gravity| × 2.
            float relativeHeight =
                Vector2.Dot(endPoint, Vector2.down) / magnitudeRadius;
            
            float height = Mathf.Abs(gravity) * (1 - relativeHeight) * magnitudeRadius;
            
            // Motion energy for unit mass; a velocity of (3,4) adds 12.5.
            float wiggle = 0.5f * linearVelocity.sqrMagnitude;
            
            return height + wiggle;
        }

        public void ApplyPendulum()
        {
            ApplyDamping(Rotatable, m_Damping);
            ApplyGravity(Rotatable, Gravity);
            Rotatable.ApplyVelocity();
        }
    }
}
