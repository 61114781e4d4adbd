using System.Collections.Generic;
using DravoVik.Core;
using DravoVik.Eating;
using DravoVik.Flooring;
using DravoVik.Panning;
using DravoVik.Pieces;
using UnityEngine;
using Touch = PelneTra.Touch;

namespace DravoVik.Sockets
{
    //
    // Controls dragging and flooring behaviors for all children pieces when
    // the socket is mounted, and offers a piece that a finger has let go to the
    // acceptors until it lands: a near free socket takes it, or an open mouth
    // eats it.
    //
    public class PieceDragger :
        MonoBehaviour,
        ISocketDriver,
        IPieceAcceptor
    {
        [SerializeField]
        private Confiner m_Confiner;

        [SerializeField]
        private Dragger m_Dragger;

        [SerializeField]
        private Floorer m_Floorer;

        [SerializeField]
        private Socket m_Socket;

        [Range(-100, 100)]
        [SerializeField]
        private int m_AcceptorPriority;

        private HashSet<ISocketable> m_LetGoPieces;

        //
        // ISocketDriver
        //

        public void UpdateDriver()
        {
            // Every frame this runs, all four references must be set, or nothing moves and the
            // references are only logged.
            if (Confiner && Dragger && Floorer && Socket)
            {
                // The boundary is worked out once per frame and shared by every piece in the
                // socket. Its x is the left limit and its y is the right limit.
                Vector2 boundary = Confiner.CalculateBoundary(0f);

                foreach (ISocketable piece in Socket.GetContents())
                {
                    UpdatePiece(piece, boundary);
                }
            }
            else
            {
                Debug.LogFormat("{0} {1} {2} {3}", Confiner, Dragger, Floorer, Socket);
            }
        }

        public int DriverPriority
        {
            get
            {
                return 0;
            }
        }

        //
        // IPieceAcceptor
        //

        // The socket for free pieces takes any piece, so one taken out of a socket while held
        // follows the finger here.
        public Socket GetAcceptingSocket(ISocketable piece)
        {
            return Socket;
        }

        public int AcceptorPriority
        {
            get
            {
                return m_AcceptorPriority;
            }
        }

        //
        // Enablement
        //

        private void OnEnable()
        {
            SocketManager.Instance.AddDriver(this);
            SocketManager.Instance.AddAcceptor(this);
            SubscribeToSocket(Socket);
        }

        private void OnDisable()
        {
            SocketManager.Instance.RemoveDriver(this);
            SocketManager.Instance.RemoveAcceptor(this);
            UnsubscribeFromSocket(Socket);
        }

        private void OnAttach(Socket socket, ISocketable piece)
        {
            GrabbableUtil.AddReleaseAction(piece, OnRelease);
        }

        private void OnDetach(Socket socket, ISocketable piece)
        {
            GrabbableUtil.RemoveReleaseAction(piece, OnRelease);
            LetGoPieces.Remove(piece);
        }

        // Only a piece that a finger has let go is offered: one that a ride throws here flies on.
        private void OnRelease(Grabbable grabbable, Touch touch)
        {
            LetGoPieces.Add(grabbable.GetComponentInParent<ISocketable>());
        }

        private void SubscribeToSocket(Socket socket)
        {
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

        //
        // Accessors
        //

        private Confiner Confiner
        {
            get
            {
                return m_Confiner;
            }
        }

        private Dragger Dragger
        {
            get
            {
                return m_Dragger;
            }
        }

        private Floorer Floorer
        {
            get
            {
                return m_Floorer;
            }
        }

        private Socket Socket
        {
            get
            {
                m_Socket = m_Socket ?? GetComponentInParent<Socket>();
                return m_Socket;
            }
        }

        private HashSet<ISocketable> LetGoPieces
        {
            get
            {
                m_LetGoPieces = m_LetGoPieces ?? new HashSet<ISocketable>();
                return m_LetGoPieces;
            }
        }

        //
        // Dragging & Flooring
        //

        private void UpdatePiece(ISocketable piece, Vector2 boundary)
        {
            DragPiece(piece, boundary);
            FloorPiece(piece);
            if (LetGoPieces.Contains(piece))
            {
                OfferPiece(piece);
            }
        }

        private void DragPiece(ISocketable piece, Vector2 boundary)
        {
            // Order matters here: drag first, then boundary, then floor. Because the floor step
            // comes last, it can take back a boundary push that points into the floor.
            // A held piece is dragged; a free one keeps its own velocity, so one thrown in flies on.
            Vector2 velocity = piece.IsGrabbed()
                ? Dragger.CalculateDragVelocity(piece as IDraggable, Dragger.Stiffness)
                : piece.Moveable.Velocity;
            velocity = ApplyBoundaryForce(piece, boundary, velocity);
            velocity = ApplyFloorForce(piece, velocity);

            piece.Moveable.Velocity = velocity;
            piece.Moveable.ApplyVelocity();

            // The grab offset is decayed after the move has been applied, so this frame's drag
            // still uses the full offset.
            Dragger.DecayGrabOffset(piece as IDraggable);
        }

        private Vector2 ApplyBoundaryForce(ISocketable piece, Vector2 boundary, Vector2 velocity)
        {
            // The push only fixes x. With boundary (0, 10), a target x of -2 gets +2 and a target
            // x of 12 gets -2; inside the range, both terms are zero.
            Vector2 targetPosition = piece.Moveable.Position + velocity;

            float leftPush = Mathf.Max(0f, boundary.x - targetPosition.x);
            float rightPush = Mathf.Min(boundary.y - targetPosition.x, 0f);

            return velocity + (leftPush + rightPush) * Vector2.right;
        }

        private Vector2 ApplyFloorForce(ISocketable piece, Vector2 velocity)
        {
            FloorSegment floorSegment = piece.GetFloorSegment();

            if (floorSegment)
            {
                FloorPoint floorPoint = floorSegment.GetFloorAt(piece.Moveable.Position.x);
                // A piece above the floor may still move down by its height.
                float height = Vector2.Dot(piece.Moveable.Position - floorPoint.Position, floorPoint.Normal);

                float nDotV = Vector2.Dot(velocity, floorPoint.Normal) + Mathf.Max(0f, height);

                // Only the part of the velocity that would carry it into the floor is removed.
                // Motion along the floor or away from it is kept.
                if (nDotV < 0f)
                {
                    velocity -= nDotV * floorPoint.Normal;
                }
            }

            return velocity;
        }

        private void FloorPiece(ISocketable piece)
        {
            Floorer.ApplyFloorer(piece as IFloorable);
        }

        private void OfferPiece(ISocketable piece)
        {
            Socket socket = piece.Socketable.Socket == Socket
                ? SocketManager.Instance.FindAcceptingSocket(piece)
                : null;

            if (socket)
            {
                socket.Attach(piece);
            }

            // Only this socket takes it, so it stays free: it may still be food for a mouth.
            if (socket == Socket)
            {
                FeedPiece(piece);
            }
        }

        // Food let go over an open mouth (a mouth in the eater map, found within a unit each side,
        // that no blocker in front of it keeps from eating) is eaten, and goes back to its pool.
        private void FeedPiece(ISocketable piece)
        {
            EaterMap map = GetComponentInParent<EaterMap>();
            SocketBlockerMap blockers = GetComponentInParent<SocketBlockerMap>();
            Collider2D body = piece.Moveable.GetComponent<Collider2D>();
            if (map && body && !piece.IsGrabbed() && EdibleUtil.IsEdible(piece))
            {
                Vector2 position = piece.Moveable.Position;
                foreach (IEater eater in map.GetEaters(position + Vector2.left, position + Vector2.right))
                {
                    if (body.OverlapPoint(eater.Position)
                        && !(blockers && blockers.IsEaterBlocked(eater.Position, eater.MouthLayer.Rank)))
                    {
                        eater.Eat(piece as IEdible);
                        PieceManager.Instance.StashPiece(piece as IPiece);
                        return;
                    }
                }
            }
        }
    }
}
