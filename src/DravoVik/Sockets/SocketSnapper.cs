/*
 * Snaps each piece added to its socket into place. The piece is turned to the socket's rotation,
 * its chosen anchor is moved onto the socket's position, and its velocity is zeroed, with an event
 * before and after. A piece without an Alignable is left as it is and raises no events. The anchor
 * type is stored as a type name and resolved on every read. FindInstance is how the acceptor tells
 * whether a socket can snap at all.
 */
using System;
using UnityEngine;
using DravoVik.Core;
using DravoVik.Utils.PropertyAttributes;

namespace DravoVik.Sockets
{
    //
    // Handles response to the Socket OnContentAdded event, for a
    // piece that WAS NOT already a child of the socket.
    //
    public class SocketSnapper :
        MonoBehaviour
    {
        [SerializeField]
        private Socket m_Socket;

        /// <summary>
        /// Stored as a type name string, and Type.GetType gives null when the name doesn't resolve.
        /// </summary>
        [Subclass(typeof(AlignableAnchor))]
        [SerializeField]
        private string m_AnchorType;

        //
        // AnchorType
        //

        public Type AnchorType
        {
            get
            {
                return Type.GetType(m_AnchorType);
            }
        }

        //
        // Static finders
        //

        public static SocketSnapper FindInstance(Socket socket)
        {
            SocketSnapper snapper = socket.GetComponentInChildren<SocketSnapper>();
            // The first snapper found under the socket counts only if it belongs to that socket;
            // otherwise the result is null.
            return (snapper && snapper.Socket == socket) ? snapper : null;
        }

        //
        // Snapping Events
        //

        public event Action<SocketSnapper, ISocketable> OnWillSnap;

        public event Action<SocketSnapper, ISocketable> OnDidSnap;

        //
        // Accessors
        //

        public Socket Socket
        {
            get
            {
                // Found upward once and cached.
                m_Socket = m_Socket ?? GetComponentInParent<Socket>();
                return m_Socket;
            }
        }

        //
        // Enablement
        //

        private void OnEnable()
        {
            SubscribeToSocket(Socket);
        }

        private void OnDisable()
        {
            UnsubscribeFromSocket(Socket);
        }

        //
        // Socket Events
        //

        private void OnContentAdded(Socket socket, ISocketable piece)
        {
            Alignable alignable = piece.GetAlignable();
            if (alignable)
            {
                // Fired before any change, so handlers see the piece's pose as it was before the
                // snap.
                NotifyWillSnap(piece);
                // The piece is turned first and the anchor is placed after, at the rotation the
                // piece keeps.
                OrientToSocket(socket, piece);
                SnapAnchorToPoint(alignable, AnchorType, socket.Position);
                // Zeroed so the piece doesn't carry its approach speed out of the socket.
                piece.Moveable.Velocity = Vector2.zero;

                NotifyDidSnap(piece);
            }
        }

        //
        // Utility
        //

        private void SubscribeToSocket(Socket socket)
        {
            // Removing first keeps a repeated enable from adding the handler twice.
            UnsubscribeFromSocket(socket);

            if (socket)
            {
                socket.OnContentAdded += OnContentAdded;
            }
        }

        private void UnsubscribeFromSocket(Socket socket)
        {
            if (socket)
            {
                socket.OnContentAdded -= OnContentAdded;
            }
        }

        private void OrientToSocket(Socket socket, ISocketable piece)
        {
            piece.Moveable.Transform.rotation = socket.Transform.rotation;
        }

        private void SnapAnchorToPoint(Alignable alignable, Type anchorType, Vector2 point)
        {
            if (alignable)
            {
                alignable.AlignAnchorWithPoint(alignable.GetAnchor(anchorType), point);
            }
        }

        private void NotifyWillSnap(ISocketable piece)
        {
            if (OnWillSnap != null)
            {
                OnWillSnap(this, piece);
            }
        }

        private void NotifyDidSnap(ISocketable piece)
        {
            if (OnDidSnap != null)
            {
                OnDidSnap(this, piece);
            }
        }
    }
}
