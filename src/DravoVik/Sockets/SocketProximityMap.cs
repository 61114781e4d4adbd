/*
 * A proximity map of socket points that can be queried between two world positions. The positions
 * are written into two marker points, Min and Max, kept under a child container, and the base map
 * finds the points between them. Map positions are measured in the container's local space. The
 * container and markers are created on the first query and reused, so each query moves the same
 * two markers.
 */
using System.Collections.Generic;
using UnityEngine;
using DravoVik.Proximity;

namespace DravoVik.Sockets
{
    public class SocketProximityMap :
        ProximityPointMap<SocketProximityPoint>
    {
        private SocketProximityPoint m_LeftPoint;
        private SocketProximityPoint m_RightPoint;
        private Transform m_PointContainer;

        public List<SocketProximityPoint> GetPoints(Vector2 min, Vector2 max)
        {
            // Only x and y are written, and each marker keeps its z.
            SetPosition(MinPoint, min);
            SetPosition(MaxPoint, max);

            return base.GetPoints(MinPoint, MaxPoint);
        }

        private SocketProximityPoint MinPoint
        {
            get
            {
                m_LeftPoint = m_LeftPoint ?? CreatePoint("Min");
                return m_LeftPoint;
            }
        }

        private SocketProximityPoint MaxPoint
        {
            get
            {
                m_RightPoint = m_RightPoint ?? CreatePoint("Max");
                return m_RightPoint;
            }
        }

        private Transform PointContainer
        {
            get
            {
                m_PointContainer = m_PointContainer ?? CreatePointContainer();
                return m_PointContainer;
            }
        }

        private Transform Transform
        {
            get
            {
                return gameObject.transform;
            }
        }

        private Transform CreatePointContainer()
        {
            // A new object starts at zero position with identity rotation and unit scale.
            // Parenting without keeping world position lays it exactly on the map's transform.
            var transform = new GameObject("ProximityMapRange").GetComponent<Transform>();
            transform.SetParent(Transform, false);
            return transform;
        }

        private SocketProximityPoint CreatePoint(string name)
        {
            SocketProximityPoint point = new GameObject(name).AddComponent<SocketProximityPoint>();
            // Where it lands doesn't matter, since SetPosition places it before every query.
            point.Transform.SetParent(PointContainer);
            return point;
        }

        protected override Vector2 GetMapPosition(SocketProximityPoint point)
        {
            // Because the container matches the map's transform, this is the point in the map's
            // own frame, which includes the map's rotation and scale.
            return PointContainer.InverseTransformPoint(point.Position);
        }

        private void SetPosition(SocketProximityPoint point, Vector2 value)
        {
            Vector3 pos = point.Transform.position;
            pos.x = value.x;
            pos.y = value.y;
            point.Transform.position = pos;
        }
    }
}
