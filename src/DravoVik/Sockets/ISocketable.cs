using DravoVik.Core;

namespace DravoVik.Sockets
{
	/// <summary>
	/// A piece that can sit in a Socket: its attach state, its body and its mass.
	/// </summary>
	public interface ISocketable : IMoveable, IMass
	{
		Socketable Socketable { get; }
	}
}
