/*
 * Draws a hint mesh after its camera renders, at each socket in view that the acceptor's proximity
 * maps return and that is empty and not blocked. It is drawn in immediate mode every frame, so
 * nothing is kept between frames.
 */
using UnityEngine;

namespace DravoVik.Sockets
{
    [RequireComponent(typeof(Camera))]
    public class SnappingSocketHintRenderer :
        MonoBehaviour
    {
        [SerializeField]
        private Material m_Material;

        [SerializeField]
        private Mesh m_Mesh;

        [SerializeField]
        private SnappingPieceAcceptor m_SnappingPieceAcceptor;

        private Camera m_Camera;

        public static bool IsEnabled
        {
            get;
            set;
        }

        private Camera Camera
        {
            get
            {
                m_Camera = m_Camera ?? GetComponent<Camera>();
                return m_Camera;
            }
        }

        private void OnPostRender()
        {
            RenderHints();
        }

        private void RenderHints()
        {
            if (Camera && m_SnappingPieceAcceptor)
            {
                // Viewport (0, 0) and (1, 1) are the bottom-left and top-right corners of the
                // view, and they form the box given to the proximity query.
                Vector2 left = Camera.ViewportToWorldPoint(Vector2.zero);
                Vector2 right = Camera.ViewportToWorldPoint(Vector2.one);

                foreach
                (
                    SocketProximityPoint point in m_SnappingPieceAcceptor
                        .GetPointsBetween(left, right)
                )
                {
                    RenderHint
                    (
                        point.Socket,
                        m_SnappingPieceAcceptor.BlockerMap,
                        m_Mesh,
                        m_Material
                    );
                }
            }
        }

        private void RenderHint
        (
            Socket socket,
            SocketBlockerMap blockerMap,
            Mesh mesh,
            Material material
        )
        {
            // Any missing socket, mesh or material skips that hint.
            if (!socket)
            {
                return;
            }

            if (!mesh)
            {
                return;
            }

            if (!material)
            {
                return;
            }

            // These are the same empty and blocked tests the acceptor uses when scoring, so no
            // hint shows on a socket refused for those reasons.
            if (!socket.IsEmpty)
            {
                return;
            }

            if (blockerMap && blockerMap.IsBlocked(socket))
            {
                return;
            }

            // Keeps the socket's x and y and takes only z from the camera. For example, a camera
            // at (5, 2, -10) and a socket at (1, 3) give (1, 3, -10).
            Vector3 position = (Vector3)socket.Position + Vector3.Scale(transform.position, Vector3.forward);

            var matrix = Matrix4x4.identity;
            matrix.SetTRS(position, Quaternion.identity, Vector3.one);

            // DrawMeshNow draws with the pass that is currently set, so SetPass must come first.
            m_Material.SetPass(0);
            Graphics.DrawMeshNow(m_Mesh, matrix);
        }
    }
}
