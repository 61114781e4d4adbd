namespace DravoVik.Sockets
{
	/// <summary>
	/// One step of a socket behaviour, run by the SocketManager from the highest priority down.
	/// </summary>
	public interface ISocketDriver
	{
		void UpdateDriver();

		int DriverPriority { get; }
	}
}
