namespace DravoVik.Sockets
{
	/// <summary>
	/// Detacher util.
	/// </summary>
	public class DetacherUtil
	{
		/// <summary>
		/// Detach the specified socket and piece.
		/// <remarks>
		/// If a viable accepting socket is found, reattach the piece.
		/// </remarks>
		/// </summary>
		/// <param name="socket">Socket.</param>
		/// <param name="piece">Piece.</param>
		public static void Detach (Socket socket, ISocketable piece)
		{
			// Detach piece.
			socket.Detach(piece);
			// Attach piece to a new socket if possible.
			Socket newSocket = SocketManager.Instance.FindAcceptingSocket(piece);
			if (newSocket) {
				newSocket.Attach(piece);
			}
		}
	}
}
