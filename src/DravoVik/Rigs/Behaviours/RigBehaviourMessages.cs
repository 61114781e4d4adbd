/*
 * Defines the concrete messages passed between rig behaviours. Most are plain signals; some carry
 * a payload, such as a target, an edible or a sleep flag.
 */
using DravoVik.Eating;
using DravoVik.Looking;
using UnityEngine;

namespace DravoVik.Rigs.Behaviours
{
    public class BehaviourCompleteMessage : RigBehaviourMessage
    {
        public BehaviourCompleteMessage(IRigBehaviour behaviour) { Behaviour = behaviour; }

        public IRigBehaviour Behaviour { get; private set; }
    }

    public class LookTargetFocusMessage : RigBehaviourMessage
    {
        public LookTargetFocusMessage(ILookTarget target) { Target = target; }
        /// <summary>
        /// Looks for an IEdible on the target's object or a parent; a null target passes a null
        /// edible to EdibleUtil.IsEdible.
        /// </summary>
        public static bool IsTargetEdible(ILookTarget target) {
            var edible = target == null ? null : (target as MonoBehaviour).GetComponentInParent<IEdible>();
            return EdibleUtil.IsEdible(edible);
        }

        /// <summary>
        /// Evaluated on each read, so it reflects the target's current state rather than its state
        /// when the message was built.
        /// </summary>
        public bool IsEdible { get { return IsTargetEdible(Target); } }
        public ILookTarget Target { get; private set; }
    }

    public class LookTargetDefocusMessage : RigBehaviourMessage
    {
        public LookTargetDefocusMessage() { }
    }

    public class TimeoutMessage : RigBehaviourMessage
    {
        public TimeoutMessage() { }
    }

    public class TriggerBodyReactionMessage : RigBehaviourMessage
    {
        public TriggerBodyReactionMessage() { }
    }

    public class TriggerEatReactionMessage : RigBehaviourMessage
    {
        public TriggerEatReactionMessage(IEdible edible) { Edible = edible; }

        public IEdible Edible { get; private set; }
    }

    public class TriggerFaceReactionMessage : RigBehaviourMessage
    {
        public TriggerFaceReactionMessage() { }
        /// <summary>
        /// Set by a receiver that accepts the reaction, so the sender can read it once the dispatch
        /// call returns; otherwise it stays false.
        /// </summary>
        public bool Success { get; set; }
    }

    public class TriggerSleepMessage : RigBehaviourMessage
    {
        public TriggerSleepMessage(bool isSleep = true) { IsSleep = isSleep; }

        public bool IsSleep { get; set; }
    }
}
