/*
 * Swaps a piece dropped into a socket for its mapped output after a delay, and drives the socket's
 * position as a damped spring. It is registered with SpotManager, and UpdateDriver first steps the
 * spring, then checks whether a swap is due. Attaching a piece that the MapPieceSpawner maps arms
 * the driver, while every attach records the time and a pluck disarms it. Once the driver is
 * armed, the delay has passed and the piece is not held, SwapPiece stashes the piece. It then
 * attaches the replacement and moves over anything socketed in the old piece.
 */
using DravoVik.Audio;
using DravoVik.Core;
using DravoVik.Effects;
using DravoVik.Sockets;
using DravoVik.Spots;
using System;
using UnityEngine;

namespace DravoVik.Pieces
{
    [RequireComponent(typeof(MapPieceSpawner))]
    [RequireComponent(typeof(SnappingForce))]
    public class MapPieceSpawnerDriver : MonoBehaviour, ISpotDriver
    {
        #region Private Member Data

        /// <summary>
        /// Divides both the snapping force and the spring pull, so a larger mass makes the socket
        /// respond more slowly.
        /// </summary>
        [Header("Spring")]
        [Range(1.0f, 100.0f)]
        [SerializeField]
        private float m_Mass;
        [Range(0.0f, 1.0f)]
        [SerializeField]
        private float m_SpringStiffness;
        /// <summary>
        /// Fraction of velocity removed each update. At 0 all velocity is kept; at 1 all of it is
        /// removed before the spring pull is added.
        /// </summary>
        [Range(0.0f, 1.0f)]
        [SerializeField]
        private float m_SpringDamping;

        /// <summary>
        /// Seconds of fixedTime a mapped piece must stay attached before it is swapped.
        /// </summary>
        [Header("Timing")]
        [Range(0.0f, 3.0f)]
        [SerializeField]
        private float m_Delay;

        [Header("Effects")]
        [SerializeField]
        private ParallaxParticles m_Particles;
        [SerializeField]
        private GameObject m_InputAudio;
        [SerializeField]
        private GameObject m_OutputAudio;

        private DetachOnPluck m_Pluck;
        private Moveable m_SocketMoveable;
        private SnappingForce m_SnappingForce;
        private MapPieceSpawner m_Spawner;

        #endregion

        #region ISpotDriver Implementation

        public void UpdateDriver()
        {
            UpdateSocketMoveable();
            UpdatePieceSwap();
        }

        public int DriverPriority
        {
            get { return 0; }
        }

        #endregion

        #region Private Properties

        /// <summary>
        /// Set when a mapped piece attaches; cleared by a pluck or right after a swap.
        /// </summary>
        private bool IsArmed
        {
            get;
            set;
        }

        private DetachOnPluck Pluck
        {
            get
            {
                m_Pluck = m_Pluck ?? GetComponentInChildren<DetachOnPluck>();
                return m_Pluck;
            }
        }

        private SnappingForce SnappingForce
        {
            get
            {
                m_SnappingForce = m_SnappingForce ?? GetComponent<SnappingForce>();
                return m_SnappingForce;
            }
        }

        /// <summary>
        /// Always the first socket listed by the SnappingForce component.
        /// </summary>
        private Socket Socket
        {
            get { return SnappingForce.Sockets[0]; }
        }

        private Moveable SocketMoveable
        {
            get
            {
                m_SocketMoveable = m_SocketMoveable ?? Socket.GetComponent<Moveable>();
                return m_SocketMoveable;
            }
        }

        /// <summary>
        /// The socket's local position, captured in Start; the spring pulls the socket back toward
        /// it.
        /// </summary>
        private Vector2 SocketRestPoint
        {
            get;
            set;
        }

        private MapPieceSpawner Spawner
        {
            get
            {
                m_Spawner = m_Spawner ?? GetComponent<MapPieceSpawner>();
                return m_Spawner;
            }
        }

        private float TimeAttached
        {
            get;
            set;
        }

        private float TimeSinceAttached
        {
            get { return UnityEngine.Time.fixedTime - TimeAttached; }
        }

        private ParallaxParticles Particles
        {
            get { return m_Particles; }
        }

        #endregion

        #region Event Handlers

        private void OnEnable()
        {
            // Each Subscribe method removes its handler before adding it, so repeated enables do
            // not register a handler twice.
            SpotManager.Instance.AddDriver(this);
            SubscribeToSnappingForce(SnappingForce);
            SubscribeToSocket(Socket);
            SubscribeToPluck(Pluck);
        }

        private void OnDisable()
        {
            SpotManager.Instance.RemoveDriver(this);
            UnsubscribeFromSnappingForce(SnappingForce);
            UnsubscribeFromSocket(Socket);
            UnsubscribeFromPluck(Pluck);
        }

        private void Start()
        {
            SocketRestPoint = SocketMoveable.LocalPosition;
        }

        private void OnForceAt(Vector2 force, Vector2 point)
        {
            // Scaling by Vector2.up zeroes the x part, so only the vertical component moves the
            // socket. For example, force (3, 4) with mass 2 adds (0, 2) to the velocity.
            SocketMoveable.Velocity +=
                Vector2.Scale(force, Vector2.up) / m_Mass;
        }

        private void OnAttach(Socket socket, ISocketable piece)
        {
            // Only an unarmed driver reacts, so a mapped attach while already armed does not
            // replay the input audio.
            if (!IsArmed && Spawner.IsMapped(piece as IPiece))
            {
                IsArmed = true;
                AudioUtil.PlayAudio(m_InputAudio);
            }
            // Updated on every attach, mapped or not, so the delay restarts whenever something
            // attaches.
            TimeAttached = UnityEngine.Time.fixedTime;
        }

        private void OnDetach(Socket socket, ISocketable piece)
        {
            IsArmed = false;
        }

        #endregion

        #region Private Methods

        private void SubscribeToSnappingForce(SnappingForce force)
        {
            UnsubscribeFromSnappingForce(force);
            if (force)
                force.OnForceAt += OnForceAt;
        }

        private void UnsubscribeFromSnappingForce(SnappingForce force)
        {
            if (force)
                force.OnForceAt -= OnForceAt;
        }

        private void SubscribeToSocket(Socket socket)
        {
            UnsubscribeFromSocket(socket);
            if (socket)
                socket.OnDidAttach += OnAttach;
        }

        private void UnsubscribeFromSocket(Socket socket)
        {
            if (socket)
                socket.OnDidAttach -= OnAttach;
        }

        private void SubscribeToPluck(DetachOnPluck pluck)
        {
            UnsubscribeFromPluck(pluck);
            if (pluck)
                pluck.OnDetach += OnDetach;
        }

        private void UnsubscribeFromPluck(DetachOnPluck pluck)
        {
            if (pluck)
                pluck.OnDetach -= OnDetach;
        }

        private void UpdateSocketMoveable()
        {
            // Damping is applied before the pull is added. With stiffness 0.5, mass 2 and the
            // socket 1 unit below its rest point, the pull adds 0.25 upward to the local velocity.
            SocketMoveable.LocalVelocity *= (1.0f - m_SpringDamping);

            SocketMoveable.LocalVelocity +=
                (SocketRestPoint - SocketMoveable.LocalPosition) * m_SpringStiffness / m_Mass;

            SocketMoveable.ApplyVelocity();
        }

        private void UpdatePieceSwap()
        {
            if (IsArmed && (TimeSinceAttached > m_Delay))
            {
                IPiece piece = Socket.GetFirstContent() as IPiece;
                // A held piece is not swapped. IsArmed stays set, so the swap happens on the first
                // update after the piece is released.
                if (!GrabbableUtil.IsGrabbed(piece))
                {
                    SwapPiece(piece);
                    IsArmed = false;
                }
            }
        }

        private void SwapPiece(IPiece piece)
        {
            if (piece != null)
            {
                // Whatever sits in the old piece's own socket is detached first, so it can be
                // moved onto the replacement.
                Socket pieceSocket = SocketUtil.GetSocket(piece);
                ISocketable detached = null;
                if (pieceSocket && !pieceSocket.IsEmpty)
                {
                    detached = pieceSocket.GetFirstContent();
                    pieceSocket.Detach(detached);
                }

                PieceManager.Instance.StashPiece(piece);
                // Falls back to a fresh piece of the same SKU when the map gives nothing.
                IPiece newPiece = Spawner.Spawn(piece) ??
                    PieceManager.Instance.GetPiece(piece.SKU);
                // The new piece is placed one unit below the socket before it is attached.
                newPiece.Moveable.Position = Socket.Position + Vector2.down;
                Socket.Attach(newPiece);

                if (Particles)
                    Particles.Play();

                // The carried-over content is attached only if the new piece has a socket of its
                // own; detached may still be null here.
                if (newPiece.Socket)
                    newPiece.Socket.Attach(detached);

                AudioUtil.PlayAudio(m_OutputAudio);
            }
        }

        #endregion
    }
}
