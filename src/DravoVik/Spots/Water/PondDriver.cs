/*
 * Runs a pond spot. While enabled it is registered with SpotManager as a driver and with
 * SocketManager as a piece acceptor. Each UpdateDriver advances the child PondSocketDriver and
 * then the child PondWave components. The water region is a vertical band between LeftBound and
 * RightBound reaching down from WaterHeight. Its limits are stored as offsets from the pond's
 * transform, so the region moves with the object. SetBounds, run from Reset, takes those offsets
 * from the positions of the child sockets.
 */
using UnityEngine;

using DravoVik.Core;
using DravoVik.Pieces;
using DravoVik.Sockets;

namespace DravoVik.Spots.Water {
    public class PondDriver: MonoBehaviour, ISpotDriver, IPieceAcceptor {
        [SerializeField]
        private float m_LeftBound = default(float);

        [SerializeField]
        private float m_RightBound = default(float);

        [SerializeField]
        private float m_WaterHeight = default(float);

        private PondSocketDriver m_SocketDriver = default(PondSocketDriver);
        private PondWave[] m_Waves = default(PondWave[]);

        /// <summary>
        /// World height of the water surface: the transform's y plus the stored offset.
        /// </summary>
        private float WaterHeight {
            get {
                return transform.position.y + m_WaterHeight;
            }
        }

        private float LeftBound {
            get {
                return transform.position.x + m_LeftBound;
            }
        }

        private float RightBound {
            get {
                return transform.position.x + m_RightBound;
            }
        }

        private PondSocketDriver SocketDriver {
            get {
                m_SocketDriver = m_SocketDriver ?? GetComponentInChildren<PondSocketDriver>();

                return m_SocketDriver;
            }
        }

        private PondWave[] Waves {
            get {
                // Children are looked up once; waves added after the first access are not
                // included.
                m_Waves = m_Waves ?? GetComponentsInChildren<PondWave>();

                return m_Waves;
            }
        }

        public void UpdateDriver() {
            UpdateSockets();
            UpdateWaves();
        }

        public bool IsInWater(Moveable moveable) {
            // Both side bounds are inclusive, and the band has no bottom, so any depth below the
            // surface counts.
            return moveable.Position.x >= LeftBound && moveable.Position.x <= RightBound && moveable.Position.y <= WaterHeight;
        }

        // A free piece let go over the water floats on a socket cloned for it.
        public Socket GetAcceptingSocket(ISocketable piece) {
            // Returning null declines the piece: it is held, or it is outside the band or above
            // the surface.
            if (piece.IsGrabbed() || !IsInWater(piece.Moveable)) return null;
            SocketDriver.TemporarilySocketPiece(piece as IPiece);
            // Returns the socket the piece sits in after TemporarilySocketPiece has put it on a
            // clone.
            return piece.Socketable.Socket;
        }

        public int AcceptorPriority { get { return -1; } }

        public int DriverPriority {
            get {
                return 0;
            }
        }

        private void OnEnable() {
            SpotManager.Instance.AddDriver(this);
            SocketManager.Instance.AddAcceptor(this);
        }

        private void OnDisable() {
            SpotManager.Instance.RemoveDriver(this);
            SocketManager.Instance.RemoveAcceptor(this);
        }

        private void UpdateSockets() {
            if (SocketDriver) {
                SocketDriver.UpdateSockets();
            }
        }

        private void UpdateWaves() {
            foreach (PondWave wave in Waves) {
                wave.UpdateWave();
            }
        }

        private void SetBounds() {
            // Infinite seeds let the first socket set both bounds. With no child sockets, both
            // offsets end up infinite.
            float LeftBound = float.PositiveInfinity;
            float RightBound = float.NegativeInfinity;

            foreach (Socket socket in GetComponentsInChildren<Socket>()) {
                // The water height comes from whichever socket is visited last.
                m_WaterHeight = socket.transform.position.y;

                if (socket.transform.position.x < LeftBound) {
                    LeftBound = socket.transform.position.x;
                }

                if (socket.transform.position.x > RightBound) {
                    RightBound = socket.transform.position.x;
                }
            }

            // World positions are turned back into offsets so the bounds follow the transform.
            m_LeftBound = LeftBound - transform.position.x;
            m_RightBound = RightBound - transform.position.x;
            m_WaterHeight -= transform.position.y;
        }

        private void Reset() {
            SetBounds();
        }

        private void OnDrawGizmosSelected() {
            // The outline is drawn 5 units tall and open at the top.
            float WaterSpace = 5;

            Vector3 BottomLeft = new Vector3(LeftBound, WaterHeight, transform.position.z);
            Vector3 TopLeft = BottomLeft;
            TopLeft.y += WaterSpace;

            Vector3 BottomRight = new Vector3(RightBound, WaterHeight, transform.position.z);
            Vector3 TopRight = BottomRight;
            TopRight.y += WaterSpace;

            Gizmos.color = Color.blue;
            Gizmos.DrawLine(BottomLeft, BottomRight);
            Gizmos.DrawLine(BottomLeft, TopLeft);
            Gizmos.DrawLine(BottomRight, TopRight);
        }
    }
}
