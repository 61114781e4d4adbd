/*
 * Pushes every ForceRouting on this object and its children back and forth along one fixed axis. A
 * phase advances by the frequency on each update and wraps within [0, 1). The first half of each
 * cycle pushes along the axis and the second half pushes against it. The duty cycle limits how
 * much of each half carries force. The phase is seeded in OnEnable.
 */
using DravoVik.Core;
using UnityEngine;

namespace DravoVik.Rigs.Behaviours
{
    /// <summary>Applies a periodic (between positive and negative) force.</summary>
    public class PeriodicForce : MonoBehaviour, IRigBehaviour
    {
        #region Inspector fields

        [Range(-180f, 180f)]
        [SerializeField]
        private float m_AxisAngle;

        [Range(0f, 0.1f)]
        [SerializeField]
        private float m_Amp;

        [Range(0f, 1f)]
        [SerializeField]
        private float m_Freq;

        [Range(0f, 1f)]
        [SerializeField]
        private float m_DutyCycle;

        [Range(0f, 1f)]
        [SerializeField]
        private float m_StartPhase = 0f;

        [SerializeField]
        private bool m_RandomizePhase = false;

        #endregion


        #region Component cache

        private Vector2 m_Axis;
        private ForceRouting[] m_Targets;

        #endregion


        #region Properties and setter methods

        private Vector2 Axis { get {
            // Computed once from the angle on first use, so changing the angle later has no
            // effect.
            if (m_Axis == Vector2.zero) {
                m_Axis = (Vector2)(Quaternion.AngleAxis(m_AxisAngle, Vector3.forward) * Vector3.right);
            }
            return m_Axis;
        } }
        private float Phase { get; set; }
        private ForceRouting[] Targets { get {
            m_Targets = m_Targets ?? GetComponentsInChildren<ForceRouting>();
            return m_Targets;
        } }

        #endregion


        public void Activate()
        {
            // Do nothing
        }


        public void Deactivate()
        {
            // Do nothing
        }


        public void UpdateBehaviour()
        {
            UpdatePhase();
            ApplyMotion();
        }


        private void OnEnable()
        {
            InitPhase();
        }

        /// <summary>Sets the initial phase appropriately.</summary>
        private void InitPhase()
        {
            // With randomizing on, the phase lands anywhere between 0 and the start phase rather
            // than anywhere in the cycle.
            Phase = m_StartPhase * (m_RandomizePhase ? Random.value : 1f);
        }

        /// <summary>Update phase value based upon elapsed time, between [0,1).</summary>
        private void UpdatePhase()
        {
            Phase += UnityEngine.Time.fixedDeltaTime * m_Freq;
            Phase -= Mathf.Floor(Phase);
        }

        /// <summary>Applies force using current phase setting.</summary>
        private void ApplyMotion()
        {
            // The duty cycle is measured within each half cycle. For example, with duty 0.2, phase
            // 0.1 pushes with sign +1, phase 0.6 pushes with sign -1, and phase 0.3 does not push.
            // At exactly 0.5, Mathf.Sign returns 1.
            if (Phase % 0.5f < m_DutyCycle) {
                var force = m_Amp * Mathf.Sign(0.5f - Phase) * Axis;

                foreach (ForceRouting target in Targets) {
                    target.ApplyForce(force);
                }
            }
        }
    }
}
