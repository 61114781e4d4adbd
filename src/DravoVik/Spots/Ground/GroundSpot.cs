using UnityEngine;

namespace DravoVik.Spots.Ground {

/// <summary>
/// Landing area for a <see cref="DravoVik.Pieces.SpringRide"/>.
/// </summary>
public class GroundSpot : Spot {

}

} // namespace DravoVik.Spots.Ground
