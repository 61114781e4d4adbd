/*
 * Places pieces at their staged spots. For each PieceSocketMapping among its children it fetches
 * the piece by SKU from PieceManager and moves it to the mapping's position with zero velocity. It
 * then attaches the piece to the mapped socket, raising OnWillAttach before and OnDidAttach after.
 * A socket with a SocketSnapper stacks the piece on whatever already sits there, a FloorSegment
 * floors it, and any other socket attaches it directly.
 */
using System;
using UnityEngine;

using DravoVik.Core;
using DravoVik.Pieces;
using DravoVik.Sockets;
using DravoVik.Flooring;

namespace DravoVik.Stagings {
    public class PieceAttacher: MonoBehaviour {
        public event Action<PieceSocketMapping, IPiece> OnWillAttach;
        public event Action<PieceSocketMapping, IPiece> OnDidAttach;

        public void AttachMappedPieces() {
            foreach (PieceSocketMapping Mapping in Mappings) {
                Attach(Mapping);
            }
        }

        public PieceSocketMapping[] Mappings {
            get {
                // Children are searched again on every access.
                return GetComponentsInChildren<PieceSocketMapping>();
            }
        }

        private void Attach(PieceSocketMapping mapping) {
            IPiece piece = PieceManager.Instance.GetPiece(mapping.SKU);

            if (piece == null) {
                // A SKU that PieceManager cannot supply is logged and skipped.
                Debug.LogWarningFormat(mapping, "Could not attach mapped piece {0}", mapping.SKU);
                return;
            }

            piece.Moveable.Position = mapping.Position;
            piece.Moveable.Velocity = Vector2.zero;

            Socket socket = mapping.Socket;

            // Without a socket, the piece is still moved but is not attached and no events fire.
            if (socket && piece != null) {
                NotifyWillAttach(mapping, piece);

                AttachPiece(mapping.Socket, piece);

                NotifyDidAttach(mapping, piece);
            }
        }

        private void AttachPiece(Socket socket, IPiece piece) {
            SocketSnapper snapper = SocketSnapper.FindInstance(socket);

            if (snapper) {
                SnapPiece(snapper, piece);
            } else {
                FloorSegment floor = FloorSegment.FindInstance(socket);

                if (floor) {
                    FloorPiece(floor, piece);
                } else {
                    socket.Attach(piece);
                }
            }
        }

        private void SnapPiece(SocketSnapper snapper, IPiece piece) {
            Socket TargetSocket = snapper.Socket;
            IPiece TargetPiece = TargetSocket.GetFirstContent() as IPiece;

            // Walks up the stack to the topmost empty socket. Example: the snapper's socket holds
            // A and A's socket holds B, so the target is B's socket.
            while (TargetPiece != null) {
                TargetSocket = TargetPiece.Socket;
                TargetPiece = TargetSocket.GetFirstContent() as IPiece;
            }

            AlignableAnchor PieceAnchor = AlignableUtil.GetAnchor(piece, snapper.AnchorType);

            // The piece's anchor is lined up with the target before attaching.
            piece.Alignable.AlignAnchorWithPoint(PieceAnchor, TargetSocket.Position);
            TargetSocket.Attach(piece);
        }

        private void FloorPiece(FloorSegment floor, IPiece piece) {
            Socket socket = floor.Socket;

            socket.Attach(piece);
            piece.Floorable.SnapToFloor(floor);
        }

        private void NotifyWillAttach(PieceSocketMapping mapping, IPiece piece) {
            if (OnWillAttach != null) {
                OnWillAttach(mapping, piece);
            }
        }

        private void NotifyDidAttach(PieceSocketMapping mapping, IPiece piece) {
            if (OnDidAttach != null) {
                OnDidAttach(mapping, piece);
            }
        }
    }
}
