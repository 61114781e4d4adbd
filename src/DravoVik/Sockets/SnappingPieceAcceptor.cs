/*
 * Picks the socket a free piece should snap into: the nearest empty, unblocked socket that has a
 * SocketSnapper, where the piece's snap anchor is within the distance limit and the piece is
 * slower than the speed limit. It registers with SocketManager while enabled, and the manager asks
 * it in priority order. Candidates come from the proximity maps inside a square around the piece.
 * Each one is scored by squared anchor distance, and a refused socket scores infinity so it is
 * never picked. The same point query also feeds the hint renderer.
 */
using System.Collections.Generic;
using UnityEngine;
using DravoVik.Core;
using DravoVik.Flooring;
using DravoVik.Proximity;

namespace DravoVik.Sockets
{
    public class SnappingPieceAcceptor : 
        MonoBehaviour,
        IPieceAcceptor
    {
        [Range(-100, 100)]
        [SerializeField]
        private int m_AcceptorPriority;

        /// <summary>
        /// Sets the half-size of the search square and caps the distance from anchor to socket.
        /// </summary>
        [Range(0f, 1f)]
        [SerializeField]
        private float m_DistanceLimit;

        /// <summary>
        /// Caps the length of the piece's velocity, a per-step value, for a snap to happen.
        /// </summary>
        [Range(0f, 1f)]
        [SerializeField]
        private float m_SpeedLimit;

        [SerializeField]
        private List<SocketProximityMap> m_ProximityMaps;

        [SerializeField]
        private SocketBlockerMap m_BlockerMap;

        public Socket GetAcceptingSocket(ISocketable piece)
        {
            Socket socket = null;

            // A held or floored piece never snaps, and neither does one whose Socketable is
            // missing.
            bool isValid = piece.Socketable
                        && !piece.IsGrabbed()
                        && !piece.IsFloored();

            if (isValid)
            {
                // Starting at infinity with a strict less-than means a socket scored infinity
                // never wins, and null comes back if none qualifies. On a tie the first point
                // found wins.
                float minDistance = float.PositiveInfinity;

                foreach (SocketProximityPoint point in GetPointsNear(piece))
                {
                    Socket next = point.Socket;
                    // For example, a displacement of (0.3, 0.4) scores 0.25. With a limit of 0.6,
                    // whose square is 0.36, it passes.
                    float distance = CalculateSqrDistance(next, piece);

                    if (distance < minDistance)
                    {
                        minDistance = distance;
                        socket = next;
                    }
                }
            }

            return socket;
        }

        public List<SocketProximityPoint> GetPointsBetween(Vector2 left, Vector2 right)
        {
            return SocketProximityUtil.GetPoints(left, right, ProximityMaps);
        }

        //
        // Times & Distances
        //

        public int AcceptorPriority
        {
            get
            {
                return m_AcceptorPriority;
            }
        }

        public SocketBlockerMap BlockerMap
        {
            get
            {
                return m_BlockerMap;
            }
        }

        public List<SocketProximityMap> ProximityMaps
        {
            get
            {
                return m_ProximityMaps;
            }
        }

        public float SqrDistanceLimit
        {
            get
            {
                return m_DistanceLimit * m_DistanceLimit;
            }
        }

        public float SqrSpeedLimit
        {
            get
            {
                return m_SpeedLimit * m_SpeedLimit;
            }
        }

        //
        // Enablement
        //

        private void OnEnable()
        {
            SocketManager.Instance.AddAcceptor(this);
        }

        private void OnDisable()
        {
            SocketManager.Instance.RemoveAcceptor(this);
        }

        //
        // Proximity
        //

        private List<SocketProximityPoint> GetPointsNear(ISocketable piece)
        {
            // The window is a square, so its corners reach the limit times √2. The exact distance
            // check later drops any socket that lies that far out.
            Vector2 offset = m_DistanceLimit * Vector2.one;
            Vector2 origin = piece.Moveable.Position;

            return GetPointsBetween(origin - offset, origin + offset);
        }

        //
        // Calculation
        //

        private Vector2 GetDisplacement(SocketSnapper snapper, ISocketable piece)
        {
            AlignableAnchor anchor = piece.GetAnchor(snapper.AnchorType);
            // A piece without an anchor of the snapper's type is measured from its own position.
            Vector2 pos = anchor ? anchor.Position : piece.Moveable.Position;

            return pos - snapper.Socket.Position;
        }

        private Vector2 GetVelocity(ISocketable piece)
        {
            Moveable moveable = piece.GetMoveable();
            return moveable ? moveable.Velocity : Vector2.zero;
        }

        private float CalculateSqrDistance(Socket socket, ISocketable piece)
        {
            // An occupied socket can't take another piece.
            if (!socket.IsEmpty)
            {
                return float.PositiveInfinity;
            }

            if (BlockerMap && BlockerMap.IsBlocked(socket))
            {
                return float.PositiveInfinity;
            }

            // Without a snapper nothing would align the piece, so the socket is refused.
            SocketSnapper snapper = SocketSnapper.FindInstance(socket);
            if (!snapper)
            {
                return float.PositiveInfinity;
            }

            Vector2 displacement = GetDisplacement(snapper, piece);
            if
            (
                displacement.sqrMagnitude > SqrDistanceLimit
            )
            {
                return float.PositiveInfinity;
            }

            // Squares are compared to avoid a root. For example, a limit of 0.5 allows 0.25, so a
            // velocity of (0.3, 0.3), with a square of 0.18, passes.
            if (piece.Moveable.Velocity.sqrMagnitude > SqrSpeedLimit)
            {
                return float.PositiveInfinity;
            }

            // Smaller is nearer and wins in GetAcceptingSocket.
            return displacement.sqrMagnitude;
        }
    }
}
