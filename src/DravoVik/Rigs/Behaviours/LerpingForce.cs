/*
 * Applies a force to every ForceRouting on this object, blending over a fixed duration from a
 * start vector to an end vector, each built from an angle and a magnitude. Activate rebuilds both
 * vectors and zeroes the elapsed time. Each UpdateBehaviour call then advances the time and
 * applies the blended force until the duration is reached. After that, no force is applied at all.
 */
using DravoVik.Core;
using UnityEngine;

namespace DravoVik.Rigs.Behaviours
{
    /// <summary>Transitions lerps between two forces, then resets to zero.</summary>
    public class LerpingForce : MonoBehaviour, IRigBehaviour
    {
        #region Inspector fields

        [Range(0f, 1f)]
        [SerializeField]
        private float m_Duration;

        [Range(-0.1f, 0.1f)]
        [SerializeField]
        private float m_StartMagnitude;

        [Range(-0.1f, 0.1f)]
        [SerializeField]
        private float m_EndMagnitude;

        [Range(-180f, 180f)]
        [SerializeField]
        private float m_StartAngle;

        [Range(-180f, 180f)]
        [SerializeField]
        private float m_EndAngle;

        #endregion


        #region Component cache

        private ForceRouting[] m_Targets;

        #endregion


        #region Properties and setter methods

        private ForceRouting[] Targets { get {
            m_Targets = m_Targets ?? GetComponents<ForceRouting>();
            return m_Targets;
        } }
        /// <summary>
        /// Stays zero until the first Activate, and both force vectors start at zero too, so any
        /// update before Activate applies a zero force.
        /// </summary>
        private float ElapsedTime { get; set; }
        /// <summary>Starting force vector.</summary>
        private Vector2 StartForce { get; set; }
        /// <summary>Ending force vector.</summary>
        private Vector2 EndForce { get; set; }

        #endregion


        private void ResetForces()
        {
            StartForce = (Vector2)(Quaternion.AngleAxis(m_StartAngle, Vector3.forward) * Vector3.right * m_StartMagnitude);
            EndForce = (Vector2)(Quaternion.AngleAxis(m_EndAngle, Vector3.forward) * Vector3.right * m_EndMagnitude);
        }
        
        private void ResetElapsedTime()
        {
            ElapsedTime = 0;
        }

        private void UpdateElapsedTime()
        {
            ElapsedTime += UnityEngine.Time.fixedDeltaTime;
        }

        /// <summary>Calculate the ratio of time elapsed and apply a new force vector accordingly.</summary>
        private void ApplyForce()
        {
            // Clamped because the last step usually overshoots; for example, duration 0.15 with
            // steps of 0.02 ends at 0.16, which clamps to 1 and gives exactly the end force.
            float ratio = Mathf.Clamp01(ElapsedTime / m_Duration);
            Vector2 force = Vector2.Lerp(StartForce, EndForce, ratio);

            foreach (ForceRouting target in Targets) {
                target.ApplyForce(force);
            }
        }

        /// <summary>Lifecycle hook called when the behaviour is activated.</summary>
        public void Activate()
        {
            ResetForces();
            ResetElapsedTime();
        }

        /// <summary>Does nothing.</summary>
        public void Deactivate()
        {
            // Do nothing
        }

        /// <summary>Applies the new force vector.</summary>
        public void UpdateBehaviour()
        {
            // With a zero duration this test never passes, so no force is applied and the division
            // in ApplyForce is never reached.
            if (ElapsedTime < m_Duration) {
                UpdateElapsedTime();
                ApplyForce();
            }
        }

        /// <summary>Resets the component to default settings.</summary>
        private void Reset()
        {
            // These defaults give a constant force of 0.0045 straight along +y for 0.15 seconds,
            // since both angles are 90 degrees.
            m_Duration = 0.15f;
            m_StartMagnitude = 0.0045f;
            m_EndMagnitude = 0.0045f;
            m_StartAngle = 90f;
            m_EndAngle = 90f;
        }
    }
}
