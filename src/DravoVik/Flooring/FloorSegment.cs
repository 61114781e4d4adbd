using DravoVik.Sockets;
using UnityEngine;

namespace DravoVik.Flooring
{
    /// <summary>
    /// A straight floor line through two points in this object's local space. Pieces that stand on
    /// it are in its socket; sockets nested below it (a socket for falling pieces) share it.
    /// </summary>
    public class FloorSegment :
        MonoBehaviour,
        ISocket
    {
        [SerializeField]
        private Socket m_Socket;

        [SerializeField]
        private Vector2 m_Left = Vector2.left;

        [SerializeField]
        private Vector2 m_Right = Vector2.right;

        //
        // Static finders
        //

        public static FloorSegment FindInstance(Socket socket)
        {
            return socket.GetComponentInParent<FloorSegment>();
        }

        //
        // Floor
        //

        /// <summary>
        /// The floor under world x. The line carries on past both points.
        /// </summary>
        public FloorPoint GetFloorAt(float x)
        {
            Vector2 left = transform.TransformPoint(m_Left);
            Vector2 right = transform.TransformPoint(m_Right);
            Vector2 direction = (right - left).normalized;

            float height = left.y + (x - left.x) * (right.y - left.y) / (right.x - left.x);
            // The left-to-right direction turned a quarter anticlockwise points up.
            Vector2 normal = new Vector2(-direction.y, direction.x);

            return new FloorPoint(this, new Vector2(x, height), normal);
        }

        //
        // Accessors
        //

        public Socket Socket
        {
            get
            {
                m_Socket = m_Socket ?? GetComponentInParent<Socket>();
                return m_Socket;
            }
        }
    }
}
