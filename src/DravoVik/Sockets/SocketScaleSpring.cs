/*
 * A damped spring that pulls its socket's Scale toward 1 by one step per UpdateSpring call,
 * keeping its velocity between calls.
 */
using UnityEngine;

namespace DravoVik.Sockets
{
    public class SocketScaleSpring :
        MonoBehaviour
    {
        [SerializeField]
        private Socket m_Socket;

        [Range(0f, 1f)]
        [SerializeField]
        private float m_Stiffness;

        [Range(0f, 1f)]
        [SerializeField]
        private float m_Damping;

        public void UpdateSpring()
        {
            // Without a socket the spring does nothing.
            if (Socket)
            {
                // For example, a scale of 0.5 with velocity 0, stiffness 0.2 and damping 0.1 gives
                // a velocity of 0.1 and a scale of 0.6.
                Velocity *= 1f - m_Damping;
                Velocity += m_Stiffness * (1f - Scale);
                Scale += Velocity;
            }
        }

        public float Scale
        {
            get
            {
                return Socket.Scale;
            }

            set
            {
                Socket.Scale = value;
            }
        }

        public Socket Socket
        {
            get
            {
                m_Socket = m_Socket ?? GetComponent<Socket>();
                return m_Socket;
            }
        }

        public float Velocity
        {
            get;
            set;
        }
    }
}
