/*
 * Passes a body-reaction trigger on to one assigned behaviour: a TriggerBodyReactionMessage calls
 * that component's Activate, and every other message type is ignored.
 */
using DravoVik.Utils.PropertyAttributes;
using UnityEngine;

namespace DravoVik.Rigs.Behaviours
{
    /// <summary>Activates a body reaction behaviour.</summary>
    public class BodyReactionActivator : MonoBehaviour, IRigBehaviourMessageReceiver
    {
        #region Inspector fields

        [Implements(typeof(MonoBehaviour), typeof(IRigBehaviour))]
        [SerializeField]
        private MonoBehaviour m_BodyReaction;

        #endregion


        /// <summary>
        /// Yields null when the assigned component does not implement IRigBehaviour, and
        /// ReceiveMessage then does nothing.
        /// </summary>
        private IRigBehaviour BodyReaction { get { return m_BodyReaction as IRigBehaviour; } }


        public void ReceiveMessage(RigBehaviourMessage message)
        {
            if (message is TriggerBodyReactionMessage && BodyReaction != null) {
                BodyReaction.Activate();
            }
        }
    }
}
