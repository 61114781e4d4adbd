namespace DravoVik.Rigs.Behaviours
{
    /// <summary>
    /// One state of a character: activated on entry, updated each rig step, deactivated on exit.
    /// </summary>
    public interface IRigBehaviour
    {
        void Activate();

        void Deactivate();

        void UpdateBehaviour();
    }
}
