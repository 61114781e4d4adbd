namespace DravoVik.Rigs.Behaviours
{
    /// <summary>
    /// Hands a message to every IRigBehaviourMessageReceiver below it.
    /// </summary>
    public interface IRigBehaviourMessageDispatcher
    {
        void DispatchMessage(RigBehaviourMessage message);
    }
}
