using DravoVik.Proximity;

namespace DravoVik.Looking
{
    /// <summary>
    /// Something a character can look at; it is kept in a LookTargetMap by its position.
    /// </summary>
    public interface ILookTarget : IProximityPoint
    {
        bool IsActive { get; }
    }
}
