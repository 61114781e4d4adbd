/*
 * Tilts a piece's legs to either side while it sits through a ButtAnchor, and lets other code lock
 * or hide them. On a ButtAnchor attach, each RotationSpring below this object gets a rest angle of
 * m_TiltAngle, signed by which side of the piece's position the spring's transform lies on. Any
 * detach sets all rest angles back to zero. Lock stops every spring at its current rest angle and
 * disables the motion reactors, and Unlock re-enables them. Hide and Show switch every
 * MeshRenderer below this object. LockAttachedLegs reaches these four calls through FindInstance.
 */
using System;
using DravoVik.Core;
using DravoVik.Rigs;
using DravoVik.Sockets;
using UnityEngine;

namespace DravoVik.Pieces
{
    public class TiltSittingLegs : MonoBehaviour
    {
        /// <summary>
        /// Accepts the component only when its own nearest parent piece is the given piece, so legs
        /// that belong to a different piece below it are not returned.
        /// </summary>
        public static TiltSittingLegs FindInstance(ISocketable piece)
        {
            TiltSittingLegs instance = piece.Socketable.GetComponentInChildren<TiltSittingLegs>();

            return instance && instance.Piece == piece ? instance : null;
        }

        /// <summary>
        /// The pose used is each spring's current rest angle, so locking a seated piece holds the
        /// tilted angle set by Tilt rather than zero.
        /// </summary>
        public void Lock()
        {
            foreach (RotationSpring spring in Springs)
            {
                spring.Rotatable.AngularVelocity = 0.0f;
                spring.Rotatable.Degrees = spring.RestAngle;
            }

            foreach (RotatingMotionReactor reactor in MotionReactors)
            {
                reactor.enabled = false;
            }
        }

        /// <summary>
        /// Only the reactors are re-enabled; the springs keep the angle Lock gave them.
        /// </summary>
        public void Unlock()
        {
            foreach (RotatingMotionReactor reactor in MotionReactors)
            {
                reactor.enabled = true;
            }
        }

        /// <summary>
        /// Hide and Show act on every MeshRenderer below this object, as cached on first use.
        /// </summary>
        public void Hide()
        {
            foreach (MeshRenderer renderer in Renderers)
            {
                renderer.enabled = false;
            }
        }

        public void Show()
        {
            foreach (MeshRenderer renderer in Renderers)
            {
                renderer.enabled = true;
            }
        }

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

        private RotationSpring[] Springs
        {
            get
            {
                m_Springs = m_Springs ?? GetComponentsInChildren<RotationSpring>();

                return m_Springs;
            }
        }

        private RotatingMotionReactor[] MotionReactors
        {
            get
            {
                m_MotionReactors = m_MotionReactors ?? GetComponentsInChildren<RotatingMotionReactor>();

                return m_MotionReactors;
            }
        }

        private MeshRenderer[] Renderers
        {
            get
            {
                m_Renderers = m_Renderers ?? GetComponentsInChildren<MeshRenderer>();

                return m_Renderers;
            }
        }

        #endregion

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

        #region Methods

        /// <summary>
        /// Only a ButtAnchor snap tilts the legs; attaching through any other anchor leaves the
        /// rest angles unchanged.
        /// </summary>
        private void OnAttach(Socket socket, Socketable socketable)
        {
            SocketSnapper snapper = SocketSnapper.FindInstance(socket);

            if (snapper && snapper.AnchorType == typeof(ButtAnchor))
            {
                Tilt();
            }
        }

        private void OnDetach(Socket socket, Socketable socketable)
        {
            Untilt();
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

        private void Tilt()
        {
            foreach (RotationSpring spring in Springs)
            {
                // Mathf.Sign returns 1 for zero or positive values and -1 for negative ones.
                // Example: with m_TiltAngle 20 and the piece at x 1, a spring at x 3 gets 20 and a
                // spring at x -1 gets -20.
                float sign = Mathf.Sign(spring.Rotatable.Transform.position.x - Socketable.Moveable.Position.x);

                spring.RestAngle = sign * m_TiltAngle;
            }
        }

        /// <summary>
        /// Resets the rest angles to zero, not to the values they held before Tilt.
        /// </summary>
        private void Untilt()
        {
            foreach (RotationSpring spring in Springs)
            {
                spring.RestAngle = 0.0f;
            }
        }

        /// <summary>
        /// An unsigned magnitude; each spring's side supplies the sign.
        /// </summary>
        [Range(0.0f, 90.0f)]
        [SerializeField]
        private float m_TiltAngle;

        private ISocketable m_Piece;
        private RotationSpring[] m_Springs;
        private RotatingMotionReactor[] m_MotionReactors;
        private MeshRenderer[] m_Renderers;

        #endregion
    }
}
