namespace DravoVik.Sockets
{
	/// <summary>
	/// Offers a socket for a free piece; acceptors with a higher priority are asked first.
	/// </summary>
	public interface IPieceAcceptor
	{
		Socket GetAcceptingSocket(ISocketable piece);

		int AcceptorPriority { get; }
	}
}
