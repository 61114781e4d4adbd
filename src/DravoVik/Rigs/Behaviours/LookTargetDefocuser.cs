/*
 * Periodically checks whether the look behaviour on this object still has a worthwhile target.
 * When attention runs out, it dispatches a LookTargetDefocusMessage up the hierarchy. Checks run
 * at most once per interval on the physics clock. A target that is inactive or horizontally
 * outside the view extent adds one interval to an attention counter, while an active target in
 * view resets the counter.
 */
using DravoVik.Looking;
using UnityEngine;

namespace DravoVik.Rigs.Behaviours
{
    /// <summary>Resets a target focus behaviour to idle after a given time.</summary>
    public class LookTargetDefocuser : MonoBehaviour, IRigBehaviour, ISerializeFace
    {
        #region Inspector fields

        [SerializeField]
        private Face m_Face;

        [Range(0f, 10f)]
        [SerializeField]
        private float m_AttentionSpan;

        [Range(0f, 1f)]
        [SerializeField]
        private float m_Interval;

        [Range(0f, 10f)]
        [SerializeField]
        private float m_ViewExtent;

        #endregion


        #region Component cache

        private ILookBehaviour m_LookBehaviour;

        #endregion


        #region Properties and setter methods

        private Face Face { get { return m_Face; } }
        private ILookBehaviour LookBehaviour { get { m_LookBehaviour = m_LookBehaviour ?? GetComponent<ILookBehaviour>(); return m_LookBehaviour; } }
        private ILookTarget LookTarget { get { return LookBehaviour != null ? LookBehaviour.Target : null; } }
        private float AttentionTime { get; set; }
        private float LastCheckTime { get; set; }
        private float TimeSinceCheck { get { return UnityEngine.Time.fixedTime - LastCheckTime; } }

        #endregion


        #region Methods

        public void Activate()
        {
            ResetAttentionTime();
            UpdateLastCheckTime();
            // Pulls the last check time back by a random part of the interval, so defocusers
            // activated on the same step do not all check together.
            RandomizeCheckPhase();
        }


        public void Deactivate()
        {
            // Do nothing
        }


        public void UpdateBehaviour()
        {
            if (TimeSinceCheck > m_Interval) {
                UpdateLastCheckTime();
                CheckAttention();
            }
        }

        /// <summary>Check for attention lost.</summary>
        private void CheckAttention()
        {
            // The counter is not reset after dispatching, so every later check dispatches again
            // until Activate runs. For example, with interval 0.5, span 2 and the target out of
            // view, the counter goes 0.5, 1.0, 1.5, 2.0, 2.5, and the sixth check sends the
            // message.
            if (LookTarget == null || AttentionTime > m_AttentionSpan) {
                RigBehaviourMessage.Dispatch(this, new LookTargetDefocusMessage());
            } else {
                if (IsTargetActive(LookTarget)) {
                    ResetAttentionTime();
                } else {
                    UpdateAttentionTime();
                }
            }
        }


        private void ResetAttentionTime()
        {
            AttentionTime = 0;
        }


        private void UpdateAttentionTime()
        {
            AttentionTime += m_Interval;
        }


        private void UpdateLastCheckTime()
        {
            LastCheckTime = UnityEngine.Time.fixedTime;
        }


        private void RandomizeCheckPhase()
        {
            LastCheckTime -= Random.value * m_Interval;
        }

        /// <summary>Is the target displayed within the view extent?</summary>
        private bool IsTargetActive(ILookTarget target)
        {
            return target != null && target.IsActive && IsTargetInView(target);
        }


        private bool IsTargetInView(ILookTarget target)
        {
            // Only horizontal distance counts here; any vertical offset is ignored.
            return Mathf.Abs(target.Position.x - Face.Position.x) < m_ViewExtent;
        }

        #endregion
    }
}
