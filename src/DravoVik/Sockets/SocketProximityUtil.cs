/*
 * Gathers the points inside the box from every map, in map order. With no maps the list comes back
 * empty.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DravoVik.Sockets
{
    public class SocketProximityUtil
    {
        public static List<SocketProximityPoint> GetPoints
        (
            Vector2 min,
            Vector2 max,
            IEnumerable<SocketProximityMap> maps
        )
        {
            var points = new List<SocketProximityPoint>();

            foreach (SocketProximityMap map in maps)
            {
                points.AddRange(map.GetPoints(min, max));
            }

            return points;
        }
    }
}
