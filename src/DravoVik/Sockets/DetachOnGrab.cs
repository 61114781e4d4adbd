using UnityEngine;
using System.Collections;
using PelneTra;
using DravoVik.Core;
using Touch = PelneTra.Touch;

namespace DravoVik.Sockets
{
	/// <summary>
	/// Detach on grab.
	/// </summary>
	public class DetachOnGrab : MonoBehaviour
	{
		#region private types

		private enum DetachMode { Immediate, TapDeferred }

		#endregion
		#region fields

		[SerializeField]
		private Socket m_Socket;
		[SerializeField]
		private DetachMode m_Mode;

		#endregion
		#region properties

		private DetachMode Mode { get { return m_Mode; } }

		/// <summary>
		/// Returns the control's socket.
		/// <remarks>
		/// Instance members in this class reference the socket via this property.
		/// </remarks>
		/// </summary>
		private Socket Socket {
			get {
				m_Socket = m_Socket ?? GetComponentInParent<Socket>();
				return m_Socket;
			}
		}

		#endregion
		#region MonoBehaviour

		/// <summary>
		/// Grab actions are added to a piece only while it is attached to this socket and this
		/// control is enabled, and removed again on detach or disable.
		/// </summary>
		private void OnEnable ()
		{
			SubscribeToSocket(this.Socket);
		}

		private void OnDisable ()
		{
			UnsubscribeFromSocket(this.Socket);
		}

		/// <summary>
		/// Init member fields to defaults on this component.
		/// </summary>
		private void Reset ()
		{
			// Reset is called by the editor, so newly added components default to deferring the
			// detach until the tap ends.
			m_Mode = DetachMode.TapDeferred;
		}

		#endregion
		#region private methods

		private void OnAttach (Socket socket, ISocketable piece)
		{
			GrabbableUtil.AddGrabAction(piece, OnGrab);
		}

		private void OnDetach (Socket socket, ISocketable piece)
		{
			GrabbableUtil.RemoveGrabAction(piece, OnGrab);
		}

		private void OnGrab (Grabbable grabbable, Touch touch)
		{
			ISocketable piece = grabbable.GetComponentInParent<ISocketable>();
			if(Mode == DetachMode.TapDeferred) {
				StartCoroutine(DetachAfterTapExpires(this.Socket, piece, grabbable, touch));
			} else {
				Detach(this.Socket, piece);
			}
		}

		private void SubscribeToSocket (Socket socket)
		{
			UnsubscribeFromSocket(socket);
			if (socket) {
				socket.OnDidAttach += OnAttach;
				socket.OnDidDetach += OnDetach;
				foreach (ISocketable piece in socket.GetContents()) {
					OnAttach(socket, piece);
				}
			}
		}

		private void UnsubscribeFromSocket (Socket socket)
		{
			if (socket) {
				socket.OnDidAttach -= OnAttach;
				socket.OnDidDetach -= OnDetach;
				foreach (ISocketable piece in socket.GetContents()) {
					OnDetach(socket, piece);
				}
			}
		}

		private IEnumerator DetachAfterTapExpires (Socket socket, ISocketable piece, Grabbable grabbable, Touch touch)
		{
			// Waits while the touch still looks like a tap that has not moved the piece; it stops
			// once the touch changes, stops being a tap, or moves too far.
			while (IsTap(grabbable, touch)) {
				yield return null;
			}
			// Detaches only if the piece is still held and still sits in this same socket, because
			// it may have been released or moved elsewhere while waiting.
			if (grabbable.IsGrabbed && piece.Socketable.Socket == socket) {
				Detach(socket, piece);
			}
		}

		private bool IsTap (Grabbable grabbable, Touch touch)
		{
			if (grabbable.Touch != touch) {
				return false;
			}
			if (!touch.IsTap) {
				return false;
			}
			// With a limit of 0.1, moving 0.1 or more from the grab point, in world units, ends
			// the tap; the squared distance (below 0.01) is compared to avoid a square root.
			if (!DistanceCheck(grabbable, 0.1f)) {
				return false;
			}
			return true;
		}

		private bool DistanceCheck (Grabbable grabbable, float distance)
		{
			return (grabbable.TouchPosition - grabbable.Position - grabbable.GrabOffset).sqrMagnitude < distance * distance;
		}

		private void Detach (Socket socket, ISocketable piece)
		{
			DetacherUtil.Detach(socket, piece);
		}

		#endregion
	}
}
