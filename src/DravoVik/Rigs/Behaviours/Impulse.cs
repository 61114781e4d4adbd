/*
 * Applies one fixed force, built from an angle and a magnitude, to every ForceRouting on this
 * object at the moment the behaviour is activated; per-step updates and deactivation do nothing.
 */
using DravoVik.Core;
using UnityEngine;

namespace DravoVik.Rigs.Behaviours
{
    /// <summary>Triggers a single force event upon behaviour activation.</summary>
    public class Impulse : MonoBehaviour, IRigBehaviour
    {
        #region Inspector fields

        [Range(-180f, 180f)]
        [SerializeField]
        private float m_Angle;

        [Range(0f, 1f)]
        [SerializeField]
        private float m_Magnitude;

        #endregion


        #region Component cache

        private ForceRouting[] m_Targets;

        #endregion


        #region Properties and setter methods

        private ForceRouting[] Targets { get {
            // The lookup runs once, on first use, so ForceRouting components added afterwards are
            // not reached.
            m_Targets = m_Targets ?? GetComponents<ForceRouting>();
            return m_Targets;
        } }

        #endregion


        public void Activate()
        {
            // Rotates the unit x vector about z by the angle; for example, 90 degrees with
            // magnitude 0.5 gives (0, 0.5).
            var force = (Vector2)(Quaternion.AngleAxis(m_Angle, Vector3.forward) * Vector3.right * m_Magnitude);

            foreach (ForceRouting target in Targets) {
                target.ApplyForce(force);
            }
        }


        public void Deactivate()
        {
            // Do nothing
        }


        public void UpdateBehaviour()
        {
            // Do nothing
        }
    }
}
