/*
 * Simulates pieces that float, sink and vanish in a pond. Each socket holding a piece has its
 * Moveable tracked in Moveables. A floating socket bobs on damping, capped weight and a spring
 * back to local zero. A socket holding a trashable piece sinks instead once it has held it longer
 * than m_SinkDelay and sits below its rest height. When that piece reaches SubmergedSocket's
 * height it moves into that socket, and any piece stacked on it goes back onto the sinking socket.
 * Submerged pieces keep falling until m_SubmergedDepth below, where they are stashed. A free piece
 * dropped in the water gets a clone of m_ClonablePondSocket, which is destroyed once its piece
 * leaves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;

using TalsaVio.Depth;
using DravoVik.Core;
using DravoVik.Pieces;
using DravoVik.Sockets;
using DravoVik.Trashing;

namespace DravoVik.Spots.Water {
    [RequireComponent(typeof(SnappingForce))]
    public class PondSocketDriver: MonoBehaviour {
        [Space]
        [Range(1, 100)]
        [SerializeField]
        private float m_Mass = 1;

        [Range(0, 1)]
        [SerializeField]
        private float m_Gravity = default(float);

        [Space]
        [Range(0, 1)]
        [SerializeField]
        private float m_FloatWeightLimit = default(float);

        [Range(0, 1)]
        [SerializeField]
        private float m_FloatStiffness = default(float);

        [Range(0, 1)]
        [SerializeField]
        private float m_FloatDamping = default(float);

        [Space]
        [Range(0, 2)]
        [SerializeField]
        private float m_SinkDelay = default(float);

        [Range(0, 1)]
        [SerializeField]
        private float m_SinkWeightLimit = default(float);

        [Range(0, 1)]
        [SerializeField]
        private float m_SinkDamping = default(float);

        [Space]
        [SerializeField]
        private Socket m_SubmergedSocket = default(Socket);

        [Range(0, 10)]
        [SerializeField]
        private float m_SubmergedDepth = default(float);

        [Space]
        [SerializeField]
        [Tooltip("Choose a PondSocket in the Scene for this field.")]
        private GameObject m_ClonablePondSocket = default(GameObject);

        /// <summary>
        /// Sockets whose Moveable is being simulated; entries are added on attach and removed on
        /// detach or when a clone is destroyed.
        /// </summary>
        private Dictionary<Socket, Moveable> m_Moveables = default(Dictionary<Socket, Moveable>);
        /// <summary>
        /// The fixedTime at which a socket took a trashable piece; this drives the sink delay.
        /// </summary>
        private Dictionary<Socket, float> m_SinkingSockets = default(Dictionary<Socket, float>);
        private SnappingForce m_SnappingForce = default(SnappingForce);

        public void UpdateSockets() {
            ISocketable[] SubmergedPieces = SubmergedSocket.GetContents();
            // Keys are copied first because UpdateSocket can detach pieces, and OnDetach removes
            // entries from Moveables, which must not change while it is being enumerated.
            Socket[] FloatingSockets = new Socket[Moveables.Count];

            Moveables.Keys.CopyTo(FloatingSockets, 0);

            // SubmergedSocket's contents are read before the floating sockets update, so a piece
            // moved into it this call starts falling on the next call.
            foreach (ISocketable SubmergedPiece in SubmergedPieces) {
                UpdateSubmergedPiece(SubmergedPiece as IPiece);
            }

            foreach (Socket FloatingSocket in FloatingSockets) {
                UpdateSocket(FloatingSocket);
            }
        }

        private Dictionary<Socket, Moveable> Moveables {
            get {
                m_Moveables = m_Moveables ?? new Dictionary<Socket, Moveable>();

                return m_Moveables;
            }
        }

        private Dictionary<Socket, float> SinkingSockets {
            get {
                m_SinkingSockets = m_SinkingSockets ?? new Dictionary<Socket, float>();

                return m_SinkingSockets;
            }
        }

        private SnappingForce SnappingForce {
            get {
                m_SnappingForce = m_SnappingForce ?? GetComponent<SnappingForce>();

                return m_SnappingForce;
            }
        }

        private Socket SubmergedSocket {
            get {
                return m_SubmergedSocket;
            }
        }

        public void TemporarilySocketPiece(IPiece piece) {
            GameObject TemporaryPondSocket = Instantiate(m_ClonablePondSocket);

            Socket TemporarySocket = TemporaryPondSocket.GetComponentInChildren<Socket>();
            // The clone's handlers are attached before the piece is, so the attach is tracked.
            TemporarySocket.OnDidAttach += OnAttach;
            TemporarySocket.OnDidDetach += OnDetach;
            TemporarySocket.OnDidDetach += DestroyTemporarySocket;

            // The clone stands at the piece's x and the driver's y, with z at 0.
            TemporaryPondSocket.transform.position = new Vector3(piece.Moveable.Position.x, transform.position.y);
            GetComponent<Layer>().Add(TemporaryPondSocket.GetComponent<Layer>());

            TemporarySocket.Attach(piece);
        }

        /// <summary>
        /// A sinking or submerging piece that still carries a nested piece keeps the clone alive,
        /// because ReattachNestedPiece puts that nested piece back on this same socket.
        /// </summary>
        private void DestroyTemporarySocket(Socket socket, ISocketable socketable) {
            IPiece Piece = socketable as IPiece;

            bool Destroy = false;

            if (IsSinking(socket) || IsSubmerged(Piece)) {
                ISocketable NestedPiece = Piece.Socket.GetFirstContent();

                if (NestedPiece == null) {
                    Destroy = true;
                }
            } else {
                Destroy = true;
            }

            if (Destroy) {
                // Unsubscribed at once so a later detach cannot start a second destroy.
                socket.OnDidDetach -= DestroyTemporarySocket;
                StartCoroutine(DestroySocketAsync(socket));
            }
        }

        private IEnumerator DestroySocketAsync(Socket socket) {
            // Waits one frame so the clone is not destroyed inside the detach callback. The clone
            // root is taken to be the socket's parent.
            yield return null;

            RemoveMoveable(socket);
            Destroy(socket.transform.parent.gameObject);
        }

        private void OnEnable() {
            SubscribeToSnappingForce(SnappingForce);

            foreach (Socket socket in SnappingForce.Sockets) {
                SubscribeToSocket(socket);
            }
        }

        private void OnDisable() {
            UnsubscribeFromSnappingForce(SnappingForce);

            foreach (Socket socket in SnappingForce.Sockets) {
                UnsubscribeFromSocket(socket);
            }
        }

        private void OnForceAtSocket(Vector2 force, Socket socket) {
            // Only the vertical part of the snapping force moves the socket, divided by m_Mass.
            PushMoveable(Moveables[socket], force);
        }

        private void OnAttach(Socket socket, ISocketable piece) {
            AddMoveable(socket);
            AddTimeAttached(socket, piece);
        }

        private void OnDetach(Socket socket, ISocketable piece) {
            IPiece Piece = piece as IPiece;

            // A piece leaving because it submerged from a sinking socket keeps the sink timer only
            // if its nested piece is trashable. It keeps the Moveable only if there is a nested
            // piece to reattach. Any other detach puts the socket back at rest height and forgets
            // it.
            if (IsSinking(socket) && IsSubmerged(Piece)) {
                ISocketable NestedPiece = Piece.Socket.GetFirstContent();

                if (!TrashableUtil.IsTrashable(NestedPiece)) {
                    RemoveTimeAttached(socket);
                }

                if (NestedPiece == null) {
                    ResetMoveable(socket);
                    RemoveMoveable(socket);
                }
            } else {
                ResetMoveable(socket);
                RemoveMoveable(socket);
                RemoveTimeAttached(socket);
            }
        }

        private void SubscribeToSnappingForce(SnappingForce snappingForce) {
            UnsubscribeFromSnappingForce(snappingForce);

            if (snappingForce) {
                snappingForce.OnForceAtSocket += OnForceAtSocket;
            }
        }

        private void UnsubscribeFromSnappingForce(SnappingForce snappingForce) {
            if (snappingForce) {
                snappingForce.OnForceAtSocket -= OnForceAtSocket;
            }
        }

        private void SubscribeToSocket(Socket socket) {
            UnsubscribeFromSocket(socket);

            if (socket) {
                socket.OnDidAttach += OnAttach;
                socket.OnDidDetach += OnDetach;
            }
        }

        private void UnsubscribeFromSocket(Socket socket) {
            if (socket) {
                socket.OnDidAttach -= OnAttach;
                socket.OnDidDetach -= OnDetach;
            }
        }

        private void UpdateSocket(Socket socket) {
            if (IsSinking(socket)) {
                UpdateSinkingSocket(socket);
            } else {
                UpdateFloatingSocket(socket);
            }
        }

        /// <summary>
        /// Steps run in a fixed order: damping first, then weight capped by m_FloatWeightLimit,
        /// then the spring, then the move.
        /// </summary>
        private void UpdateFloatingSocket(Socket socket) {
            Moveable Moveable = GetMoveable(socket);

            if (Moveable != null) {
                ApplyDamping(Moveable, m_FloatDamping);
                ApplyGravity(Moveable, socket.NestedChildMass, m_FloatWeightLimit);
                ApplySpringForce(Moveable);
                Moveable.ApplyVelocity();
            }
        }

        /// <summary>
        /// There is no spring here, so the socket keeps falling under capped weight until its piece
        /// submerges.
        /// </summary>
        private void UpdateSinkingSocket(Socket socket) {
            Moveable Moveable = GetMoveable(socket);

            ApplyDamping(Moveable, m_SinkDamping);
            ApplyGravity(Moveable, socket.NestedChildMass, m_SinkWeightLimit);
            Moveable.ApplyVelocity();

            IPiece Piece = socket.GetFirstContent() as IPiece;

            if (IsSubmerged(Piece)) {
                DetachSubmergedPiece(socket, Piece);
            }
        }

        private void DetachSubmergedPiece(Socket socket, IPiece piece) {
            // The piece's proximity point stays off while it is submerged; StashSunkPiece turns it
            // back on.
            SocketProximityPoint.FindInstance(piece.Socket).enabled = false;

            // Carrying the socket's velocity over keeps the fall smooth across the handover.
            piece.Moveable.Velocity = GetMoveable(socket).Velocity;
            SubmergedSocket.Attach(piece);

            // Whatever was stacked on the submerged piece is read from the piece's own socket
            // after the move.
            IPiece NestedPiece = piece.Socket.GetFirstContent() as IPiece;

            ReattachNestedPiece(socket, NestedPiece);
        }

        private void ReattachNestedPiece(Socket socket, ISocketable piece) {
            if (piece != null) {
                Moveable Moveable = GetMoveable(socket);
                SocketSnapper Snapper = SocketSnapper.FindInstance(socket);

                AlignableAnchor Anchor = AlignableUtil.GetAnchor(piece, Snapper.AnchorType);
                // Only the vertical gap is closed. Example: socket at (3, -0.4) and anchor at
                // (3.2, -0.1) moves the socket up 0.3 to (3, -0.1).
                Moveable.Position += Vector2.Scale(Vector2.up, Anchor.Position - Moveable.Position);

                socket.Attach(piece);
            }
        }

        private bool IsSinking(Socket socket) {
            // All three must hold: a trashable piece is timed here, the delay has passed, and the
            // socket sits below its local rest height.
            return SinkingSockets.ContainsKey(socket) && GetTimeSinceAttached(socket) > m_SinkDelay && GetMoveable(socket).LocalPosition.y < 0;
        }

        private bool IsSubmerged(IPiece piece) {
            return piece.Socket.Position.y <= SubmergedSocket.Position.y;
        }

        private void UpdateSubmergedPiece(IPiece piece) {
            ApplyDamping(piece.Moveable, m_SinkDamping);
            ApplyGravity(piece.Moveable, piece.Mass, m_SinkWeightLimit);
            piece.Moveable.ApplyVelocity();

            if (IsSunk(piece)) {
                StashSunkPiece(piece);
            }
        }

        private void StashSunkPiece(IPiece piece) {
            // Turned on again while the piece is still active, since a stashed piece's point is
            // no longer found.
            SocketProximityPoint.FindInstance(piece.Socket).enabled = true;
            PieceManager.Instance.StashPiece(piece);
        }

        private bool IsSunk(IPiece piece) {
            // Example: with SubmergedSocket at y -2 and depth 3, a piece is sunk at y -5 or lower.
            return piece.Socket.Position.y <= SubmergedSocket.Position.y - m_SubmergedDepth;
        }

        private void AddMoveable(Socket socket) {
            // A socket already tracked is skipped, and a socket with no Moveable is never tracked.
            if (!GetMoveable(socket)) {
                Moveable Moveable = socket.GetComponent<Moveable>();

                if (Moveable) {
                    Moveables.Add(socket, Moveable);
                }
            }
        }

        private Moveable GetMoveable(Socket socket) {
            return Moveables.ContainsKey(socket) ? Moveables[socket] : null;
        }

        private void ResetMoveable(Socket socket) {
            Moveable Moveable = GetMoveable(socket);

            if (Moveable) {
                // Local y and velocity return to zero; local x is kept.
                Moveable.LocalPosition = Vector2.Scale(Moveable.LocalPosition, Vector2.right);
                Moveable.LocalVelocity = Vector2.zero;
            }
        }

        private void RemoveMoveable(Socket socket) {
            Moveable Moveable = GetMoveable(socket);

            if (Moveable) {
                Moveables.Remove(socket);
            }
        }

        private void ApplyDamping(Moveable moveable, float damping) {
            // Damping scales the whole velocity, not just y.
            moveable.Velocity *= 1 - damping;
        }

        private void ApplyGravity(Moveable moveable, float mass, float limit) {
            // Weight grows with mass, and a limit of 0 leaves it uncapped. Example: m_Gravity 0.5,
            // mass 3 and limit 0.4 give 1.5, capped to 0.4.
            Vector2 Gravity = m_Gravity * mass * Vector2.down;

            if (limit > 0) {
                Gravity = Vector2.ClampMagnitude(Gravity, limit);
            }

            PushMoveable(moveable, Gravity);
        }

        private void ApplySpringForce(Moveable moveable) {
            // Pulls local position back toward zero in proportion to the offset.
            PushMoveable(moveable, -m_FloatStiffness * moveable.LocalPosition);
        }

        private void PushMoveable(Moveable moveable, Vector2 force) {
            // The x component of any force is dropped; m_Mass is at least 1 by its range.
            moveable.Velocity += Vector2.Scale(force, Vector2.up) / m_Mass;
        }

        private void AddTimeAttached(Socket socket, ISocketable piece) {
            if (TrashableUtil.IsTrashable(piece)) {
                if (!SinkingSockets.ContainsKey(socket)) {
                    // Only the first attach is stamped, so a trashable piece that is put back
                    // keeps its original time. A non-trashable piece clears the entry.
                    SinkingSockets.Add(socket, UnityEngine.Time.fixedTime);
                }
            } else {
                RemoveTimeAttached(socket);
            }
        }

        private float GetTimeSinceAttached(Socket socket) {
            if (SinkingSockets.ContainsKey(socket)) {
                return UnityEngine.Time.fixedTime - SinkingSockets[socket];
            } else {
                // A socket with no entry reads as 0, which never exceeds the sink delay.
                return 0;
            }
        }

        private void RemoveTimeAttached(Socket socket) {
            if (SinkingSockets.ContainsKey(socket)) {
                SinkingSockets.Remove(socket);
            }
        }
    }
}
