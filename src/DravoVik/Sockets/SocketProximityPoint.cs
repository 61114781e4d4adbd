/*
 * Places its socket in the nearest SocketProximityMap above it and keeps that entry current. A
 * move of the socket's Moveable asks the map to update the point. A move within the hierarchy
 * looks up the map again and switches registration when it has changed. Disabling removes the
 * point and forgets the map, so the next enable registers afresh. The point's position is the
 * socket's position, or its own transform's when there is no socket.
 */
using UnityEngine;
using DravoVik.Core;
using DravoVik.Proximity;

namespace DravoVik.Sockets
{
    public class SocketProximityPoint :
        MonoBehaviour,
        IProximityPoint
    {
        [SerializeField]
        private Socket m_Socket;

        [SerializeField]
        private Moveable m_Moveable;

        public static SocketProximityPoint FindInstance(Socket socket)
        {
            SocketProximityPoint point = socket.GetComponentInChildren<SocketProximityPoint>();
            // The first point found under the socket counts only if it belongs to that socket;
            // otherwise the result is null.
            return (point && point.Socket == socket) ? point : null;
        }

        public void UpdatePoint()
        {
            // Does nothing until the point is registered with a map.
            if (ProximityMap)
            {
                ProximityMap.UpdatePoint(this);
            }
        }

        //
        // IProximityPoint
        //

        public Vector2 Position
        {
            get
            {
                return Socket
                    ? Socket.Position
                    : (Vector2)Transform.position;
            }
        }

        //
        // Accessors
        //

        public Socket Socket
        {
            get
            {
                // Searched upward once and then cached.
                m_Socket = m_Socket ?? GetComponentInParent<Socket>();
                return m_Socket;
            }
        }

        public Transform Transform
        {
            get
            {
                return gameObject.transform;
            }
        }

        //
        // Enablement
        //

        private void OnEnable()
        {
            SubscribeToMoveable(Moveable);
            // The map was cleared on disable, so this refresh always registers again when a map
            // and socket exist.
            RefreshProximityMap();
        }

        private void OnDisable()
        {
            UnsubscribeFromMoveable(Moveable);
            DeregisterFromMap(ProximityMap);
            // Cleared so the next RefreshProximityMap sees a change and registers.
            m_ProximityMap = null;
        }

        //
        // Accessors
        //

        private Moveable Moveable
        {
            get
            {
                // Without an assigned Moveable, the socket's own is used. With no socket it stays
                // null and no move events arrive.
                if (!m_Moveable && Socket)
                {
                    m_Moveable = Socket.GetComponent<Moveable>();
                }

                return m_Moveable;
            }
        }

        //
        // Proximity
        //

        private SocketProximityMap m_ProximityMap;
        private SocketProximityMap ProximityMap
        {
            get
            {
                return m_ProximityMap;
            }
        }

        private void OnMove(Moveable moveable, Vector2 delta)
        {
            // The delta is not needed, because the map reads Position again.
            UpdatePoint();
        }

        private void OnMoveInHierarchy(Moveable moveable, Moveable moveRoot)
        {
            // A new parent may put the point under a different map.
            RefreshProximityMap();
        }

        //
        // Utility
        //

        private void RefreshProximityMap()
        {
            SocketProximityMap previousMap = m_ProximityMap;
            m_ProximityMap = GetComponentInParent<SocketProximityMap>();

            // For example, moving from map A to map B removes the point from A and adds it to B.
            // Staying under A does nothing.
            if (m_ProximityMap != previousMap)
            {
                DeregisterFromMap(previousMap);
                RegisterWithMap(m_ProximityMap);
            }
        }

        private void RegisterWithMap(SocketProximityMap map)
        {
            // A point without a socket is never entered into a map.
            if (map && Socket)
            {
                map.AddPoint(this);
            }
        }

        private void DeregisterFromMap(SocketProximityMap map)
        {
            if (map)
            {
                map.RemovePoint(this);
            }
        }

        private void SubscribeToMoveable(Moveable moveable)
        {
            UnsubscribeFromMoveable(moveable);

            if (moveable)
            {
                moveable.OnDidMove += OnMove;
                moveable.OnDidMoveInHierarchy += OnMoveInHierarchy;
            }
        }

        private void UnsubscribeFromMoveable(Moveable moveable)
        {
            if (moveable)
            {
                moveable.OnDidMove -= OnMove;
                moveable.OnDidMoveInHierarchy -= OnMoveInHierarchy;
            }
        }
    }
}
