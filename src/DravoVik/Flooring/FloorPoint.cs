using UnityEngine;

namespace DravoVik.Flooring
{
    /// <summary>
    /// A point on a floor segment: where the floor is at some x, which way is up there, and whose
    /// floor it is.
    /// </summary>
    public struct FloorPoint
    {
        public FloorPoint(FloorSegment floor, Vector2 position, Vector2 normal)
        {
            Floor = floor;
            Position = position;
            Normal = normal;
        }

        public FloorSegment Floor { get; private set; }

        public Vector2 Position { get; private set; }

        /// <summary>
        /// Unit length, pointing up out of the floor.
        /// </summary>
        public Vector2 Normal { get; private set; }
    }
}
