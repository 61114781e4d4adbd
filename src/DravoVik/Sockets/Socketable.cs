/*
 * Tracks which socket holds this piece and relays that socket's notifications as events. Will
 * handlers run before Socket changes and so see the old value. Did handlers run after it changes
 * and see the new one. Root follows the chain of owning socketables upward.
 */
using UnityEngine;
using TalsaVio.Depth;
using DravoVik.Core;

namespace DravoVik.Sockets
{
	/// <summary>
	/// Socketable.
	/// </summary>
	[RequireComponent (typeof (Layer))]
	[RequireComponent (typeof (Moveable))]
	public class Socketable : MonoBehaviour
	{
		private Layer m_Layer;
		private Moveable m_Moveable;

		#region events

		public event System.Action<Socket, Socketable> OnWillAttach;
		public event System.Action<Socket, Socketable> OnDidAttach;
		public event System.Action<Socket, Socketable> OnWillDetach;
		public event System.Action<Socket, Socketable> OnDidDetach;

		#endregion

		#region public methods

		public void NotifyWillAttach (Socket socket)
		{
			if (OnWillAttach != null) {
				OnWillAttach(socket, this);
			}
			Socket = socket;
		}

		public void NotifyDidAttach (Socket socket)
		{
			Socket = socket;
			if (OnDidAttach != null) {
				OnDidAttach(socket, this);
			}
		}

		public void NotifyWillDetach (Socket socket)
		{
			if (OnWillDetach != null) {
				OnWillDetach(socket, this);
			}
			Socket = null;
		}

		public void NotifyDidDetach (Socket socket)
		{
			Socket = null;
			if (OnDidDetach != null) {
				OnDidDetach(socket, this);
			}
		}

		#endregion

		#region public properties

		public Layer Layer {
			get {
				m_Layer = m_Layer ?? GetComponent<Layer>();
				return m_Layer;
			}
		}

		public Moveable Moveable {
			get {
				m_Moveable = m_Moveable ?? GetComponent<Moveable>();
				return m_Moveable;
			}
		}

		/// <summary>
		/// Recomputed on every access. Example: if A sits in B's socket and B in C's, and C is
		/// unattached, Root is C.
		/// </summary>
		public Socketable Root { get { return FindRoot(); } }

		public Socket Socket { get; private set; }

		#endregion

		#region private methods

		private Socketable FindRoot ()
		{
			return Socket && Socket.Socketable ? Socket.Socketable.FindRoot() : this;
		}

		#endregion
	}
}
