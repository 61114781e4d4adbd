using DravoVik.Sockets;
using UnityEngine;

namespace DravoVik.Audio
{
    /// <summary>
    /// Plays a sound when a piece is attached to its socket and another when one is detached.
    /// </summary>
    public class SocketAudio : MonoBehaviour
    {
        [SerializeField]
        private Socket m_Socket;

        /// <summary>
        /// Objects or prefabs with an AudioSource, played through AudioUtil.
        /// </summary>
        [SerializeField]
        private GameObject m_AttachAudio;

        [SerializeField]
        private GameObject m_DetachAudio;

        /// <summary>
        /// While false, attaching and detaching play nothing.
        /// </summary>
        public static bool IsEnabled { get; set; } = true;

        private Socket Socket
        {
            get
            {
                m_Socket = m_Socket ?? GetComponentInParent<Socket>();
                return m_Socket;
            }
        }

        private void OnEnable()
        {
            SubscribeToSocket(Socket);
        }

        private void OnDisable()
        {
            UnsubscribeFromSocket(Socket);
        }

        private void OnAttach(Socket socket, ISocketable piece)
        {
            if (IsEnabled)
            {
                AudioUtil.PlayAudio(m_AttachAudio);
            }
        }

        private void OnDetach(Socket socket, ISocketable piece)
        {
            if (IsEnabled)
            {
                AudioUtil.PlayAudio(m_DetachAudio);
            }
        }

        private void SubscribeToSocket(Socket socket)
        {
            // Removing first keeps a repeat enable from adding the handlers twice.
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
    }
}
