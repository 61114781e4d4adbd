using DravoVik.Core;
using UnityEngine;

namespace DravoVik.Flooring
{
    /// <summary>
    /// Stops a moving item on the floor of its socket: an item that is not held gains a step of
    /// gravity until it reaches the floor and lands; one that is lifted off leaves the floor.
    /// </summary>
    public class Floorer : MonoBehaviour
    {
        [Range(0, 1)]
        [SerializeField]
        private float m_Gravity;

        // Items this close above the floor still stand on it, so rounding on a slope does not
        // make them leave and land again.
        private const float TOLERANCE = 0.001f;

        public void ApplyFloorer(IFloorable item)
        {
            Floorable floorable = FloorableUtil.GetFloorable(item);

            if (floorable)
            {
                FloorSegment floor = item.GetFloorSegment();
                Moveable moveable = MoveableUtil.GetMoveable(item);

                // A held item is kept out of the floor by its dragger; only a free one falls and
                // lands.
                if (floor && !item.IsGrabbed())
                {
                    if (!floorable.CurrentFloor)
                    {
                        moveable.Velocity += m_Gravity * Vector2.down;
                    }

                    FloorPoint floorPoint = floor.GetFloorAt(moveable.Position.x);

                    if (moveable.Position.y - floorPoint.Position.y < TOLERANCE)
                    {
                        Land(floorable, moveable, floorPoint);
                        return;
                    }
                }

                if (floorable.CurrentFloor)
                {
                    floorable.LeaveFloor();
                }
            }
        }

        private void Land(Floorable floorable, Moveable moveable, FloorPoint floorPoint)
        {
            moveable.Position = floorPoint.Position;

            // Only the part of the velocity that points into the floor is removed.
            float nDotV = Vector2.Dot(moveable.Velocity, floorPoint.Normal);

            if (nDotV < 0f)
            {
                moveable.Velocity -= nDotV * floorPoint.Normal;
            }

            // The floor is applied when the item lands on it, not again on every step it stands.
            if (floorable.CurrentFloor != floorPoint.Floor)
            {
                floorable.ApplyFloor(floorPoint);
            }
        }
    }
}
