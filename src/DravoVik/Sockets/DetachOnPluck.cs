/*
 * Detaches a piece from its socket once the touch holding it is dragged far enough from the grab
 * point. Pieces in the socket get grab and release actions. A grab starts a per-frame check that
 * measures the touch offset, optionally along one axis, and calls DetacherUtil.Detach once it
 * passes m_Distance. That call may reattach the piece to another accepting socket. Grab, release
 * and detach are re-raised as events, and handlers follow enable and disable, including pieces
 * already in the socket.
 */
using System.Collections;
using UnityEngine;
using PelneTra;
using DravoVik.Core;
using Touch = PelneTra.Touch;

namespace DravoVik.Sockets
{
	/// <summary>
	/// Detach on pluck.
	/// </summary>
	public class DetachOnPluck : MonoBehaviour
	{
		#region events

		/// <summary>
		/// Occurs when on grab.
		/// </summary>
		public event System.Action<Grabbable, Touch> OnGrab;
		/// <summary>
		/// Occurs when on release.
		/// </summary>
		public event System.Action<Grabbable, Touch> OnRelease;
		/// <summary>
		/// Occurs when on detach.
		/// </summary>
		public event System.Action<Socket, ISocketable> OnDetach;

		#endregion
		#region fields

		[SerializeField]
		private Socket m_Socket;
		/// <summary>
		/// The coordinate space.
		/// </summary>
		[SerializeField]
		private Transform m_CoordinateSpace;
		/// <summary>
		/// When true, only the part of the drag along the configured axis counts toward the
		/// distance.
		/// </summary>
		[SerializeField]
		private bool m_IsDirectional;
		/// <summary>
		/// Degrees about Z, measured from CoordinateSpace's right axis, or world right if it is
		/// unset.
		/// </summary>
		[Range (-180f, 180f)]
		[SerializeField]
		private float m_Direction;
		/// <summary>
		/// Same units as the grabbable's positions; at 0 any movement at all detaches.
		/// </summary>
		[Range (0f, 10f)]
		[SerializeField]
		private float m_Distance;

		#endregion
		#region properties

		/// <summary>
		/// Returns the control's socket.
		/// <remarks>
		/// Instance members in this class reference the socket via this property.
		/// </remarks>
		/// </summary>
		public Socket Socket {
			get {
				m_Socket = m_Socket ?? GetComponentInParent<Socket>();
				return m_Socket;
			}
		}

		private Transform CoordinateSpace { get { return m_CoordinateSpace; } }

		#endregion
		#region MonoBehaviour

		private void OnEnable ()
		{
			SubscribeToSocket(this.Socket);
		}

		private void OnDisable ()
		{
			UnsubscribeFromSocket(this.Socket);
		}

		#endregion
		#region private methods

		private void OnAttachPiece (Socket socket, ISocketable piece)
		{
			GrabbableUtil.AddGrabAction(piece, OnGrabPiece);
			GrabbableUtil.AddReleaseAction(piece, OnReleasePiece);
		}

		private void OnDetachPiece (Socket socket, ISocketable piece)
		{
			GrabbableUtil.RemoveGrabAction(piece, OnGrabPiece);
			GrabbableUtil.RemoveReleaseAction(piece, OnReleasePiece);
		}

		private void OnGrabPiece (Grabbable grabbable, Touch touch)
		{
			ISocketable piece = grabbable.GetComponentInParent<ISocketable>();
			// The check starts before OnGrab listeners are told.
			StartCoroutine(DetectPluckAsync(this.Socket, piece, grabbable, touch));
			if (OnGrab != null) { 
				OnGrab(grabbable, touch);
			}
		}

		private void OnReleasePiece (Grabbable grabbable, Touch touch)
		{
			if (OnRelease != null) {
				OnRelease(grabbable, touch);
			}
		}

		private void SubscribeToSocket (Socket socket)
		{
			UnsubscribeFromSocket(socket);
			if (socket) {
				socket.OnDidAttach += OnAttachPiece;
				socket.OnDidDetach += OnDetachPiece;
				// Pieces already in the socket never raise OnDidAttach, so they get their actions
				// here.
				foreach (ISocketable piece in socket.GetContents()) {
					OnAttachPiece(socket, piece);
				}
			}
		}

		private void UnsubscribeFromSocket (Socket socket)
		{
			if (socket) {
				socket.OnDidAttach -= OnAttachPiece;
				socket.OnDidDetach -= OnDetachPiece;
				foreach (ISocketable piece in socket.GetContents()) {
					OnDetachPiece(socket, piece);
				}
			}
		}

		private IEnumerator DetectPluckAsync (Socket socket, ISocketable piece, Grabbable grabbable, Touch touch)
		{
			// Waits one frame before the first distance check.
			yield return null;
			// Ends without detaching once the piece leaves this socket or the grabbable's touch
			// changes.
			while (socket == piece.Socketable.Socket && touch == grabbable.Touch) {
				Vector2 delta = grabbable.TouchPosition - grabbable.Position - grabbable.GrabOffset;
				if(m_IsDirectional) {
					Vector2 direction = CoordinateSpace ? (Vector2)CoordinateSpace.TransformDirection(Vector2.right) : Vector2.right;
					// Example: m_Direction 90 with no space gives axis (0,1); a delta of (3,4)
					// projects to (0,4), so 16 > 9 detaches when m_Distance is 3. The sign is lost
					// in sqrMagnitude, so dragging the opposite way along the axis counts the
					// same.
					direction = (Vector2)(Quaternion.AngleAxis(m_Direction, Vector3.forward) * (Vector3)direction);
					delta = Vector2.Dot(delta, direction) * direction;
				}
				if (delta.sqrMagnitude > m_Distance * m_Distance) {
					Detach(socket, piece);
					break;
				}
				yield return null;
			}
		}

		private void Detach (Socket socket, ISocketable piece)
		{
			// OnDetach fires after the piece may already be in another socket.
			DetacherUtil.Detach(socket, piece);
			if (OnDetach != null) {
				OnDetach (socket, piece);
			}
		}

		#endregion
	}
}
