namespace DravoVik.Rigs
{
    /// <summary>
    /// One step of a rig part, run by its RigDriver from the highest priority down.
    /// </summary>
    public interface IPartDriver
    {
        void UpdateDriver();

        int DriverPriority { get; }
    }
}
