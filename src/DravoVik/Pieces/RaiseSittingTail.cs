/*
 * Raises a piece's tail while the piece sits in a socket through a ButtAnchor, and lowers it on
 * any detach. It finds the piece in its parents and the first RotationSpring below itself, then
 * listens to the piece's Socketable events. Raising adds m_RaiseAngle to the spring's rest angle
 * and multiplies its rotation limit by m_RangeScale; lowering reverses both. IsRaised keeps either
 * change from being applied twice in a row.
 */
using UnityEngine;
using DravoVik.Core;
using DravoVik.Sockets;

namespace DravoVik.Pieces
{
    public class RaiseSittingTail : MonoBehaviour
    {
        #region MonoBehaviour

        private void OnEnable()
        {
            SubscribeToSocketable(Socketable);
        }

        private void OnDisable()
        {
            UnsubscribeFromSocketable(Socketable);
        }

        #endregion

        #region Properties

        private ISocketable Piece
        {
            get
            {
                m_Piece = m_Piece ?? GetComponentInParent<ISocketable>();

                return m_Piece;
            }
        }

        private Socketable Socketable
        {
            get
            {
                return Piece.Socketable;
            }
        }

        private RotationSpring RotationSpring
        {
            get
            {
                // Caches the first RotationSpring found. If there is none, the field stays null
                // and Raise and Lower do nothing.
                m_RotationSpring = m_RotationSpring ?? GetComponentInChildren<RotationSpring>();

                return m_RotationSpring;
            }
        }

        /// <summary>
        /// Records whether the offsets are currently applied, so the spring is shifted at most once
        /// until Lower runs.
        /// </summary>
        private bool IsRaised { get; set; }

        #endregion

        #region Methods

        private void OnAttach(Socket socket, Socketable socketable)
        {
            SocketSnapper snapper = SocketSnapper.FindInstance(socket);

            if (snapper && snapper.AnchorType == typeof(ButtAnchor))
            {
                Raise();
            }
        }

        /// <summary>
        /// Lowers on any detach, not only from a ButtAnchor; IsRaised makes this do nothing when
        /// the tail was never raised.
        /// </summary>
        private void OnDetach(Socket socket, Socketable socketable)
        {
            Lower();
        }

        private void SubscribeToSocketable(Socketable socketable)
        {
            UnsubscribeFromSocketable(socketable);

            if (socketable)
            {
                socketable.OnDidAttach += OnAttach;
                socketable.OnDidDetach += OnDetach;
            }
        }

        private void UnsubscribeFromSocketable(Socketable socketable)
        {
            if (socketable)
            {
                socketable.OnDidAttach -= OnAttach;
                socketable.OnDidDetach -= OnDetach;
            }
        }

        private void Raise()
        {
            if (RotationSpring && !IsRaised)
            {
                // Example: rest angle 10, m_RaiseAngle 30, limit 60 and m_RangeScale 0.5 give rest
                // 40 and limit 30 while seated. Lower subtracts and divides back to 10 and 60.
                RotationSpring.RestAngle += m_RaiseAngle;
                RotationSpring.RotationLimit *= m_RangeScale;
                IsRaised = true;
            }
        }

        private void Lower()
        {
            if (RotationSpring && IsRaised)
            {
                RotationSpring.RestAngle -= m_RaiseAngle;
                RotationSpring.RotationLimit /= m_RangeScale;
                IsRaised = false;
            }
        }

        /// <summary>
        /// Degrees added to the rest angle while seated; a negative value turns the tail the other
        /// way.
        /// </summary>
        [Range(-180, 180)]
        [SerializeField]
        private float m_RaiseAngle;

        /// <summary>
        /// Factor applied to the rotation limit while seated; 1 leaves the limit unchanged and
        /// smaller values narrow it.
        /// </summary>
        [Range(0.0f, 1.0f)]
        [SerializeField]
        private float m_RangeScale;

        private ISocketable m_Piece;
        private RotationSpring m_RotationSpring;

        #endregion
    }
}
