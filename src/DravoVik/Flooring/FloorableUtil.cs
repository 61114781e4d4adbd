using DravoVik.Core;
using DravoVik.Sockets;
using UnityEngine;

namespace DravoVik.Flooring
{
    public static class FloorableUtil
    {
        public static Floorable GetFloorable(this object item)
        {
            // Null, or any item that is not IFloorable, yields null.
            return item is IFloorable ? (item as IFloorable).Floorable : null;
        }

        public static bool IsFloored(this object item)
        {
            Floorable floorable = GetFloorable(item);
            return floorable && floorable.CurrentFloor;
        }

        /// <summary>
        /// The floor of the socket the item sits in: the nearest socket above its body. That is
        /// the socket it is attached to, or the one whose layer it was put in (a falling poop).
        /// </summary>
        public static FloorSegment GetFloorSegment(this object item)
        {
            Moveable moveable = MoveableUtil.GetMoveable(item);
            Transform parent = moveable ? moveable.Transform.parent : null;
            Socket socket = parent ? parent.GetComponentInParent<Socket>() : null;

            return socket ? FloorSegment.FindInstance(socket) : null;
        }
    }
}
