/*
 * Moves each piece put into the parent socket on to the socket of the floor it stands on. If the
 * current floor has no socket, the piece waits for its next floor change and attaches to that
 * floor's socket then. Detaching from this socket ends the wait.
 */
using UnityEngine;
using DravoVik.Flooring;

namespace DravoVik.Sockets
{
	/// <summary>
	/// Convenience class for nested floor sockets.
	/// </summary>
	public class AttachToFloor : MonoBehaviour
	{
		[SerializeField]
		private Socket m_Socket;

		private Socket Socket {
			get {
				m_Socket = m_Socket ?? GetComponentInParent<Socket>();
				return m_Socket;
			}
		}

		private void OnEnable ()
		{
			SubscribeToSocket(Socket);
		}

		private void OnDisable ()
		{
			UnsubscribeFromSocket(Socket);
		}

		private void OnAttach (Socket socket, ISocketable piece)
		{
			Floorable floorable = FloorableUtil.GetFloorable(piece);
			// Attach fails when the floor is null or not an ISocket, since GetSocket then returns
			// null; only then is the floor-change listener added.
			if (floorable && !Attach(floorable.CurrentFloor, piece)) {
				floorable.OnDidApplyFloor += OnApplyFloor;
			}
		}

		private void OnDetach (Socket socket, ISocketable piece)
		{
			Floorable floorable = FloorableUtil.GetFloorable(piece);
			if (floorable) {
				floorable.OnDidApplyFloor -= OnApplyFloor;
			}
		}

		private void OnApplyFloor (Floorable floorable, FloorPoint floorPoint)
		{
			Attach(floorPoint.Floor, floorable.GetComponentInParent<ISocketable>());
		}

		private void SubscribeToSocket (Socket socket)
		{
			// Removing first keeps repeated enables from adding a second copy of each handler.
			UnsubscribeFromSocket(socket);
			if (socket) {
				socket.OnDidAttach += OnAttach;
				socket.OnDidDetach += OnDetach;
			}
		}

		private void UnsubscribeFromSocket (Socket socket)
		{
			if (socket) {
				socket.OnDidAttach -= OnAttach;
				socket.OnDidDetach -= OnDetach;
			}
		}

		private bool Attach (object floor, ISocketable piece)
		{
			Socket socket = SocketUtil.GetSocket(floor);
			if (socket) {
				socket.Attach(piece);
				return true;
			}
			return false;
		}
	}
}
