/*
 * Drives a cyclic breathing push on a Moveable. Two independent sine waves, one per axis, each
 * have their own amplitude and frequency. Each UpdateBehaviour call advances a shared phase pair
 * and sends the resulting vector as an acceleration event. The phase is seeded in OnEnable and
 * otherwise carries over between calls. Activate and Deactivate do nothing, so the motion keeps
 * its phase across behaviour switches.
 */
using DravoVik.Core;
using UnityEngine;

namespace DravoVik.Rigs.Behaviours
{
    /// <summary>Moves a transform for breathing using cyclic motion.</summary>
    public class Breathe : MonoBehaviour, IRigBehaviour
    {
        #region Inspector fields

        [SerializeField]
        private Moveable m_MotionTarget;

        [Header("Amplitude")]

        [SerializeField]
        private Vector2 m_Amp;

        [Range(0f, 0.01f)]
        [SerializeField]
        private float m_AmpScale;


        [Header("Frequency")]

        [SerializeField]
        private Vector2 m_Freq;

        [Range(0, 2)]
        [SerializeField]
        private float m_FreqScale;


        [Header("Phase")]

        [Range(0f, 1f)]
        [SerializeField]
        private float m_StartPhase;

        [Range(0f, 1f)]
        [SerializeField]
        private float m_PhaseSeparation;

        #endregion


        private Vector2 m_Phase;


        #region Properties and setter methods

        private Moveable MotionTarget { get { return m_MotionTarget; } }
        private Vector2 Amplitude { get { return m_Amp * m_AmpScale; } }
        private Vector2 Frequency { get { return m_Freq * m_FreqScale; } }
        /// <summary>
        /// The setter wraps each component with % 1, so non-negative phases stay in [0, 1); for
        /// example, 1.25 becomes 0.25.
        /// </summary>
        private Vector2 Phase {
            get { return m_Phase; }
            set {
                value.x %= 1f;
                value.y %= 1f;
                m_Phase = value;
            }
        }
        private float PhaseSeparation { get { return m_PhaseSeparation; } }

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
            ApplyBreathingMotion();
        }


        private void OnEnable()
        {
            InitPhase();
        }


        private void InitPhase()
        {
            // x gets the start phase plus the separation, and y gets the start phase alone. For
            // example, start 0.2 and separation 0.3 give (0.5, 0.2), so the two sine waves are
            // offset by 0.3 of a cycle.
            Phase = m_StartPhase * Vector2.one + m_PhaseSeparation * Vector2.right;
        }


        private void ApplyBreathingMotion()
        {
            if (MotionTarget) {
                // The phase advances by fixedDeltaTime on each call, so it moves at Frequency
                // cycles per second only when this runs once per physics step.
                Vector2 deltaPhase = UnityEngine.Time.fixedDeltaTime * Vector2.one;
                Phase += Vector2.Scale(deltaPhase, Frequency);
            
                Vector2 angleValues = 2 * Mathf.PI * Phase;
                Vector2 sineValues = new Vector2(Mathf.Sin(angleValues.x), Mathf.Sin(angleValues.y));
                Vector2 amplitude = Vector2.Scale(Amplitude, sineValues);

                Moveable.TriggerAccelerationEvent(MotionTarget, amplitude);
            }
        }
    }
}
