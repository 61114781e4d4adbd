/*
 * Freezes a piece's rotating parts while it stands on a floor or is attached through a FootAnchor,
 * and frees them otherwise. It finds its piece in the parents, then listens to that piece's
 * Floorable floor events and Socketable attach events. Lock disables every RotatingMotionReactor
 * and PartDriver below this object and snaps each reactor's spring back to its rest angle with
 * zero angular velocity. Unlock only re-enables them. On detach the parts stay locked while the
 * piece is still floored, so the floor state and the socket state decide together.
 */
using UnityEngine;
using DravoVik.Core;
using DravoVik.Flooring;
using DravoVik.Rigs;
using DravoVik.Sockets;

namespace DravoVik.Pieces
{
    public class LockStandingLegs : MonoBehaviour
    {
        /// <summary>
        /// Searches below the piece's socketable and accepts a match only when its own nearest
        /// parent piece is the given piece. A component that belongs to a different piece below it
        /// yields null.
        /// </summary>
        public static LockStandingLegs FindInstance(ISocketable piece)
        {
            LockStandingLegs instance = piece.Socketable.GetComponentInChildren<LockStandingLegs>();

            return instance && instance.Piece == piece ? instance : null;
        }

        #region MonoBehaviour

        private void OnEnable()
        {
            SubscribeToFloorable(Floorable);
            SubscribeToSocketable(Socketable);
        }

        private void OnDisable()
        {
            UnsubscribeFromFloorable(Floorable);
            UnsubscribeFromSocketable(Socketable);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Evaluated again on every access. When FloorableUtil returns null, the subscribe and
        /// unsubscribe helpers skip it.
        /// </summary>
        private Floorable Floorable
        {
            get
            {
                return FloorableUtil.GetFloorable(Piece);
            }
        }

        private Socketable Socketable
        {
            get
            {
                return Piece.Socketable;
            }
        }

        /// <summary>
        /// Cached after the first search, because GetComponentsInChildren returns an array even
        /// when it finds nothing. Reactors added to children later are not picked up.
        /// </summary>
        private RotatingMotionReactor[] MotionReactors
        {
            get
            {
                m_MotionReactors = m_MotionReactors ?? GetComponentsInChildren<RotatingMotionReactor>();

                return m_MotionReactors;
            }
        }

        private PartDriver[] PartDrivers
        {
            get
            {
                m_PartDrivers = m_PartDrivers ?? GetComponentsInChildren<PartDriver>();

                return m_PartDrivers;
            }
        }

        /// <summary>
        /// Found in the parents once and cached. Floorable and Socketable are both reached through
        /// this piece.
        /// </summary>
        private ISocketable Piece
        {
            get
            {
                m_Piece = m_Piece ?? GetComponentInParent<ISocketable>();

                return m_Piece;
            }
        }

        private ISocketable m_Piece;
        private RotatingMotionReactor[] m_MotionReactors;
        private PartDriver[] m_PartDrivers;

        #endregion

        #region Methods

        private void OnApplyFloor(Floorable floorable, FloorPoint floorPoint)
        {
            Lock();
        }

        private void OnLeaveFloor(Floorable floorable, FloorPoint floorPoint)
        {
            Unlock();
        }

        /// <summary>
        /// Only a snap through a FootAnchor locks the parts. Other anchor types, or a socket with
        /// no SocketSnapper, leave them as they are.
        /// </summary>
        private void OnAttach(Socket socket, Socketable socketable)
        {
            SocketSnapper snapper = SocketSnapper.FindInstance(socket);

            if (snapper && snapper.AnchorType == typeof(FootAnchor))
            {
                Lock();
            }
        }

        /// <summary>
        /// A piece that is still floored keeps its parts locked after it leaves a socket.
        /// </summary>
        private void OnDetach(Socket socket, Socketable socketable)
        {
            if (!FloorableUtil.IsFloored(Piece))
            {
                Unlock();
            }
        }

        private void SubscribeToFloorable(Floorable floorable)
        {
            UnsubscribeFromFloorable(floorable);

            if (floorable)
            {
                floorable.OnDidApplyFloor += OnApplyFloor;
                floorable.OnDidLeaveFloor += OnLeaveFloor;
            }
        }

        private void UnsubscribeFromFloorable(Floorable floorable)
        {
            if (floorable)
            {
                floorable.OnDidApplyFloor -= OnApplyFloor;
                floorable.OnDidLeaveFloor -= OnLeaveFloor;
            }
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

        /// <summary>
        /// Calling this twice does no harm, since it only disables components and reassigns the
        /// same rest pose.
        /// </summary>
        private void Lock()
        {
            foreach (RotatingMotionReactor reactor in MotionReactors)
            {
                reactor.enabled = false;
                reactor.Spring.Rotatable.Degrees = reactor.Spring.RestAngle;
                reactor.Spring.Rotatable.AngularVelocity = 0.0f;
            }

            foreach (PartDriver driver in PartDrivers)
            {
                driver.enabled = false;
            }
        }

        /// <summary>
        /// Unlock restores no pose; it re-enables components and leaves the spring angles where
        /// Lock put them.
        /// </summary>
        private void Unlock()
        {
            foreach (RotatingMotionReactor reactor in MotionReactors)
            {
                reactor.enabled = true;
            }

            foreach (PartDriver driver in PartDrivers)
            {
                driver.enabled = true;
            }
        }

        #endregion
    }
}
