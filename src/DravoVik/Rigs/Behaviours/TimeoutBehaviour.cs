/*
 * Measures physics time since activation. Once the duration is exceeded, it dispatches a
 * TimeoutMessage up the hierarchy on every later update until Activate runs again.
 */
using UnityEngine;

namespace DravoVik.Rigs.Behaviours
{
    /// <summary>Triggers an event on timeout.</summary>
    public class TimeoutBehaviour : MonoBehaviour, IRigBehaviour
    {
        #region Inspector fields

        [Range(0f, 10f)]
        [SerializeField]
        private float m_Duration;

        #endregion


        /// <summary>
        /// Stays zero until the first Activate, so any update before it measures from the start of
        /// play.
        /// </summary>
        private float TimeActivated { get; set; }
        private float TimeSinceActivated { get { return UnityEngine.Time.fixedTime - TimeActivated; } }


        public void Activate()
        {
            TimeActivated = UnityEngine.Time.fixedTime;
        }


        public void Deactivate()
        {
            // Do nothing
        }


        public void UpdateBehaviour()
        {
            if (TimeSinceActivated > m_Duration) {
                RigBehaviourMessage.Dispatch(this, new TimeoutMessage());
            }
        }
    }
}
