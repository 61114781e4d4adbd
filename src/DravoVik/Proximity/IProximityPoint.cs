using UnityEngine;

namespace DravoVik.Proximity
{
    /// <summary>
    /// A point that a ProximityPointMap keeps sorted by position.
    /// </summary>
    public interface IProximityPoint
    {
        Vector2 Position { get; }
    }
}
