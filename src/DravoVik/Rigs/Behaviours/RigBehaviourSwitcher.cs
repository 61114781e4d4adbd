/*
 * Turns incoming rig messages into behaviour changes on the RigBehaviourDriver on this object. A
 * focus message sets the look target and switches to the look state. Defocus and timeout messages
 * return to idle. Eat, face and sleep messages switch to their states under each handler's rules,
 * and any other message is ignored. All switching goes through the driver's Behaviour setter, so
 * asking for the state that is already current does not restart it.
 */
using DravoVik.Eating;
using DravoVik.Looking;
using DravoVik.Utils.PropertyAttributes;
using UnityEngine;

namespace DravoVik.Rigs.Behaviours
{
    /// <summary>Switches between a set of behaviours based upon event messages.</summary>
    [RequireComponent(typeof(RigBehaviourDriver))]
    public class RigBehaviourSwitcher : MonoBehaviour, IRigBehaviourMessageReceiver
    {
        #region Inspector fields

        [Implements(typeof(MonoBehaviour), typeof(IRigBehaviour))]
        [SerializeField]
        private MonoBehaviour m_IdleState;

        [Implements(typeof(MonoBehaviour), typeof(IRigBehaviour))]
        [SerializeField]
        private MonoBehaviour m_LookState;

        [Implements(typeof(MonoBehaviour), typeof(IRigBehaviour))]
        [SerializeField]
        private MonoBehaviour m_EatReactionState;

        [Implements(typeof(MonoBehaviour), typeof(IRigBehaviour))]
        [SerializeField]
        private MonoBehaviour m_FaceReactionState;

        [Implements(typeof(MonoBehaviour), typeof(IRigBehaviour))]
        [SerializeField]
        private MonoBehaviour m_SleepState;

        #endregion


        #region Component cache

        private RigBehaviourDriver m_BehaviourDriver;
        private ILookBehaviour m_LookBehaviour;

        #endregion


        #region Properties

        private IRigBehaviour IdleState { get { return m_IdleState as IRigBehaviour; } }
        private IRigBehaviour LookState { get { return m_LookState as IRigBehaviour; } }
        private IRigBehaviour EatReactionState { get { return m_EatReactionState as IRigBehaviour; } }
        private IRigBehaviour FaceReactionState { get { return m_FaceReactionState as IRigBehaviour; } }
        private IRigBehaviour SleepState { get { return m_SleepState as IRigBehaviour; } }
        private RigBehaviourDriver BehaviourDriver { get {
            m_BehaviourDriver = m_BehaviourDriver ?? GetComponent<RigBehaviourDriver>();
            return m_BehaviourDriver;
        } }
        private ILookBehaviour LookBehaviour { get {
            // Searched on this object and its children, found once and then reused.
            m_LookBehaviour = m_LookBehaviour ?? GetComponentInChildren<ILookBehaviour>();
            return m_LookBehaviour;
        } }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so this reads as (idle is set and current) or
        /// sleeping. Sleeping therefore counts as idle, which lets a face reaction start during
        /// sleep.
        /// </summary>
        private bool IsIdle { get { return IdleState != null && BehaviourDriver.Behaviour == IdleState || IsSleeping; } }
        private bool IsSleeping { get { return SleepState != null && BehaviourDriver.Behaviour == SleepState; } }

        #endregion


        #region Methods

        public void ReceiveMessage(RigBehaviourMessage message)
        {
            if (message is LookTargetFocusMessage) {
                ILookTarget target = (message as LookTargetFocusMessage).Target;
                LookAtTarget(target);
            } else if (message is LookTargetDefocusMessage || message is TimeoutMessage) {
                // Timeouts share the defocus path, so they also return the part to idle.
                Idle();
            } else if (message is TriggerEatReactionMessage) {
                IEdible edible = (message as TriggerEatReactionMessage).Edible;
                TriggerEatReaction(edible);
            } else if (message is TriggerFaceReactionMessage) {
                TriggerFaceReaction(message as TriggerFaceReactionMessage);
            } else if (message is TriggerSleepMessage) {
                TriggerSleep(message as TriggerSleepMessage);
            }
        }

        private void Idle()
        {
            if (IdleState != null) {
                // Skipped when no idle state is set, which leaves the current behaviour running.
                BehaviourDriver.Behaviour = IdleState;
            }
        }

        private void LookAtTarget(ILookTarget target)
        {
            if (LookBehaviour != null) {
                // Set before switching, so repeated focus messages while already in the look state
                // retarget the look without restarting it; the setter also picks the hungry or the
                // looking face expression.
                LookBehaviour.Target = target;
                // The look state is set even when unassigned, which hands a null behaviour to the
                // driver and stops the current one.
                BehaviourDriver.Behaviour = LookState;
            }
        }

        private void TriggerEatReaction(IEdible edible)
        {
            if (EatReactionState != null) {
                BehaviourDriver.Behaviour = EatReactionState;
            } else {
                // Skip the eat reaction state if not available.
                Idle();
            }
        }

        private void TriggerFaceReaction(TriggerFaceReactionMessage message)
        {
            // Refused while any other state, such as look or eat, is running; Success then keeps
            // its default false.
            if (FaceReactionState != null && IsIdle) {
                BehaviourDriver.Behaviour = FaceReactionState;
                message.Success = true;
            }
        }

        private void TriggerSleep(TriggerSleepMessage message)
        {
            if (SleepState != null) {
                // A wake message acts only when sleep is current, so it never interrupts other
                // states; with no sleep state assigned, both kinds are ignored.
                if (message.IsSleep) {
                    BehaviourDriver.Behaviour = SleepState;
                } else if (IsSleeping) {
                    Idle();
                }
            }
        }

        #endregion
    }
}
