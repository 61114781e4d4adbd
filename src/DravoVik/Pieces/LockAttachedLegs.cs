/*
 * Locks, and optionally hides, the legs of whatever piece attaches to the socket found on or above
 * this object. OnEnable subscribes to that socket's attach and detach events. On attach it finds
 * the piece's TiltSittingLegs, locks it, and hides it when m_HideLegsToo is set. On detach it
 * unlocks and shows the legs again, whatever the flag says.
 */
using UnityEngine;
using DravoVik.Sockets;

namespace DravoVik.Pieces
{
    public class LockAttachedLegs : MonoBehaviour
    {

        #region Properties

        /// <summary>
        /// Uses m_Socket when it is assigned in the inspector, and otherwise searches the parents
        /// and caches the result. If nothing is found the field stays null, so the search runs
        /// again on the next access.
        /// </summary>
        private Socket Socket
        {
            get
            {
                m_Socket = m_Socket ?? GetComponentInParent<Socket>();

                return m_Socket;
            }
        }

        #endregion

        #region MonoBehaviour

        private void OnEnable()
        {
            SubscribeToSocket(Socket);
        }

        private void OnDisable()
        {
            UnsubscribeFromSocket(Socket);
        }

        #endregion

        #region Methods

        private void OnAttach(Socket socket, ISocketable piece)
        {
            TiltSittingLegs legLock = TiltSittingLegs.FindInstance(piece);

            // FindInstance returns null when the piece has no TiltSittingLegs of its own, so
            // pieces without legs are ignored.
            if (legLock)
            {
                legLock.Lock();

                if (m_HideLegsToo)
                {
                    legLock.Hide();
                }
            }
        }

        private void OnDetach(Socket socket, ISocketable piece)
        {
            TiltSittingLegs legLock = TiltSittingLegs.FindInstance(piece);

            if (legLock)
            {
                legLock.Unlock();
                // Show runs even when m_HideLegsToo is false; re-enabling renderers that are
                // already visible changes nothing.
                legLock.Show();
            }
        }

        private void SubscribeToSocket(Socket socket)
        {
            // Removing the handlers first keeps them from being added twice when the socket is
            // already subscribed.
            UnsubscribeFromSocket(socket);

            if (socket)
            {
                socket.OnDidAttach += OnAttach;
                socket.OnDidDetach += OnDetach;
            }
        }

        private void UnsubscribeFromSocket(Socket socket)
        {
            if (socket)
            {
                socket.OnDidAttach -= OnAttach;
                socket.OnDidDetach -= OnDetach;
            }
        }

        [SerializeField]
        private Socket m_Socket;

        [SerializeField]
        private bool m_HideLegsToo;

        #endregion

    }
}
