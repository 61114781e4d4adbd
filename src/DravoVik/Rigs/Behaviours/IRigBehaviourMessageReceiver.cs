/*
 * Takes the messages an IRigBehaviourMessageDispatcher hands to receivers below it.
 */
namespace DravoVik.Rigs.Behaviours
{
    public interface IRigBehaviourMessageReceiver
    {
        void ReceiveMessage(RigBehaviourMessage message);
    }
}
