/*
 * Turns each attach in the sockets below this object into a snap force and announces it through
 * two events. Before an attach the piece's position is recorded, and after it the move is scaled
 * by the socket's NestedChildMass, clamped if a limit is set, and sent out with the socket of the
 * piece's root socketable. One stored position serves every socket, so each will-attach must be
 * followed by its own did-attach before another attach begins. Subscriptions follow enablement.
 */
using System;
using UnityEngine;

namespace DravoVik.Sockets
{
    public class SnappingForce :
        MonoBehaviour
    {
        /// <summary>
        /// Zero turns clamping off; any other value caps the force's length. For example, a force
        /// of (3, 4), length 5, with a clamp of 2 becomes (1.2, 1.6).
        /// </summary>
        [Range(0f, 10f)]
        [SerializeField]
        private float m_ForceClamp;

        private Socket[] m_Sockets;

        //
        // Sockets
        //

        public Socket[] Sockets
        {
            get
            {
                // Found on first access and then cached, so sockets added under this object later
                // are never subscribed.
                m_Sockets = m_Sockets ?? GetComponentsInChildren<Socket>();
                return m_Sockets;
            }
        }

        //
        // Calculation
        //

        private Vector2 AttachedFromPosition
        {
            get;
            set;
        }

        //
        // Enablement
        //

        private void OnEnable()
        {
            foreach (Socket socket in Sockets)
            {
                SubscribeToSocket(socket);
            }
        }

        private void OnDisable()
        {
            foreach (Socket socket in Sockets)
            {
                UnsubscribeFromSocket(socket);
            }
        }

        //
        // Socket Events
        //

        public event Action<Vector2, Vector2> OnForceAt;

        public event Action<Vector2, Socket> OnForceAtSocket;

        private void OnWillAttach(Socket socket, ISocketable piece)
        {
            // Taken before the socket moves the piece, so the did-attach handler can measure how
            // far the snap carried it.
            AttachedFromPosition = piece.Moveable.Position;
        }

        private void OnDidAttach(Socket socket, ISocketable piece)
        {
            // For example, a NestedChildMass of 2 and a piece moved from (0, 0) to (0.5, 0) give a
            // force of (1, 0).
            Vector2 force = socket.NestedChildMass * (piece.Moveable.Position - AttachedFromPosition);
            force = m_ForceClamp > 0f ? Vector2.ClampMagnitude(force, m_ForceClamp) : force;

            // The force is reported at the socket of the piece's root socketable, not at the
            // socket that took the piece.
            Socket forceSocket = piece.Socketable.Root.Socket;

            if (OnForceAt != null)
            {
                OnForceAt(force, forceSocket.Position);
            }

            if (OnForceAtSocket != null)
            {
                OnForceAtSocket(force, forceSocket);
            }
        }

        //
        // Utility
        //

        private void SubscribeToSocket(Socket socket)
        {
            // Removing first keeps a repeated subscribe from adding the handlers twice.
            UnsubscribeFromSocket(socket);

            if (socket)
            {
                socket.OnWillAttachInChildren += OnWillAttach;
                socket.OnDidAttachInChildren += OnDidAttach;
            }
        }

        private void UnsubscribeFromSocket(Socket socket)
        {
            if (socket)
            {
                socket.OnWillAttachInChildren -= OnWillAttach;
                socket.OnDidAttachInChildren -= OnDidAttach;
            }
        }
    }
}
