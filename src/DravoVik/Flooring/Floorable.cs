using System;
using DravoVik.Core;
using DravoVik.Sockets;
using UnityEngine;

namespace DravoVik.Flooring
{
    /// <summary>
    /// Tracks the floor a piece stands on. A Floorer applies and leaves floors; listeners hear both.
    /// </summary>
    public class Floorable : MonoBehaviour
    {
        private ISocketable m_Piece;

        //
        // Events
        //

        public event Action<Floorable, FloorPoint> OnDidApplyFloor;

        public event Action<Floorable, FloorPoint> OnDidLeaveFloor;

        //
        // Floor
        //

        /// <summary>
        /// The floor segment the piece stands on, or null.
        /// </summary>
        public FloorSegment CurrentFloor { get; private set; }

        /// <summary>
        /// Puts the piece, already attached to the floor's socket, on the floor at its x and
        /// applies the floor.
        /// </summary>
        public void SnapToFloor(FloorSegment floor)
        {
            FloorPoint floorPoint = floor.GetFloorAt(Moveable.Position.x);

            Moveable.Position = floorPoint.Position;
            ApplyFloor(floorPoint);
        }

        public void ApplyFloor(FloorPoint floorPoint)
        {
            CurrentFloor = floorPoint.Floor;

            if (OnDidApplyFloor != null)
            {
                OnDidApplyFloor(this, floorPoint);
            }
        }

        /// <summary>
        /// The point passed on is the floor under the piece as it leaves.
        /// </summary>
        public void LeaveFloor()
        {
            FloorPoint floorPoint = CurrentFloor.GetFloorAt(Moveable.Position.x);
            CurrentFloor = null;

            if (OnDidLeaveFloor != null)
            {
                OnDidLeaveFloor(this, floorPoint);
            }
        }

        //
        // Enablement
        //

        private void OnEnable()
        {
            Piece.Socketable.OnDidDetach += OnDetach;
        }

        private void OnDisable()
        {
            Piece.Socketable.OnDidDetach -= OnDetach;
        }

        // Taken out of its floor's socket, the piece no longer stands on that floor.
        private void OnDetach(Socket socket, Socketable socketable)
        {
            if (CurrentFloor && CurrentFloor.Socket == socket)
            {
                LeaveFloor();
            }
        }

        //
        // Accessors
        //

        private Moveable Moveable
        {
            get
            {
                return Piece.Moveable;
            }
        }

        private ISocketable Piece
        {
            get
            {
                m_Piece = m_Piece ?? GetComponentInParent<ISocketable>();
                return m_Piece;
            }
        }
    }
}
