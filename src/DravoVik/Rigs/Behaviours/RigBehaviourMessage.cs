using UnityEngine;

namespace DravoVik.Rigs.Behaviours
{
    /// <summary>A message packet for passing string behaviours for decoupling.</summary>
    public abstract class RigBehaviourMessage
    {
        #region Lifecycle methods

        protected RigBehaviourMessage()
        {
            // Do nothing
        }

        #endregion


        #region Factory methods

        /// <summary>Dispatch message to the nearest IRigBehaviourMessageDispatcher.</summary>
        public static void Dispatch(IRigBehaviour sender, RigBehaviourMessage message)
        {
            // The search starts on the sender's own object and walks up, so a dispatcher on the
            // same object takes precedence. The sender must be a component.
            var dispatcher = (sender as Component).GetComponentInParent<IRigBehaviourMessageDispatcher>();

            // Without a dispatcher above the sender, the message is silently dropped.
            if (dispatcher != null) {
                dispatcher.DispatchMessage(message);
            }
        }

        #endregion
    }
}
