/*
 * Gives a piece a small push when it snaps into a socket. It records the piece's position just
 * before it attaches and compares it with the position right after. If the snap moved the piece,
 * an impulse of 0.2 times the offset back toward the old position is queued on SocketManager's
 * DelayCall. That impulse is then applied to the Moveable of the socketable's Root.
 */
using UnityEngine;
using DravoVik.Sockets;

namespace DravoVik.Pieces
{
    public class RecoilOnAttach : MonoBehaviour
    {
        #region MonoBehaviour

        private void OnEnable()
        {
            // Seeds Position with the current location before any will-attach event has recorded
            // one.
            InitPosition(Socketable);
            SubscribeToSocketable(Socketable);
        }

        private void OnDisable()
        {
            UnsubscribeFromSocketable(Socketable);
        }

        #endregion

        #region Properties

        private Socketable Socketable
        {
            get
            {
                m_Socketable = m_Socketable ?? GetComponentInParent<Socketable>();

                return m_Socketable;
            }
        }

        private Vector2 Position { get; set; }

        #endregion

        #region Methods

        private void OnWillAttach(Socket socket, Socketable socketable)
        {
            Position = socketable.Moveable.Position;
        }

        private void OnDidAttach(Socket socket, Socketable socketable)
        {
            Vector2 delta = Position - socketable.Moveable.Position;

            // No recoil is queued when the snap did not move the piece.
            if (delta.sqrMagnitude > 0.0f)
            {
                // The lambda captures this socketable and this delta as locals, so later attaches
                // cannot change what the queued call applies.
                SocketManager.Instance.DelayCall += () =>
                {
                    ApplyRecoil(socketable, delta);
                };
            }
        }

        private void InitPosition(Socketable socketable)
        {
            if (socketable)
            {
                Position = socketable.Moveable.Position;
            }
        }

        private void SubscribeToSocketable(Socketable socketable)
        {
            UnsubscribeFromSocketable(socketable);

            if (socketable)
            {
                socketable.OnWillAttach += OnWillAttach;
                socketable.OnDidAttach += OnDidAttach;
            }
        }

        private void UnsubscribeFromSocketable(Socketable socketable)
        {
            if (socketable)
            {
                socketable.OnWillAttach -= OnWillAttach;
                socketable.OnDidAttach -= OnDidAttach;
            }
        }

        private void ApplyRecoil(Socketable socketable, Vector2 delta)
        {
            // Example: a snap that moved the piece by (1, -0.5) gives a delta of (-1, 0.5) and an
            // impulse of (-0.2, 0.1).
            float mass = 0.2f;
            Vector2 impulse = mass * delta;

            // The impulse goes to socketable.Root's Moveable rather than to the attached piece's
            // own.
            DravoVik.Core.Moveable.TriggerAccelerationEvent(socketable.Root.Moveable, impulse);
        }

        private Socketable m_Socketable;

        #endregion
    }
}
