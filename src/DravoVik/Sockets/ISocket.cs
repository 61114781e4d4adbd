namespace DravoVik.Sockets
{
	/// <summary>
	/// An object that owns a Socket.
	/// </summary>
	public interface ISocket
	{
		Socket Socket { get; }
	}
}
