using DravoVik.Core;
using DravoVik.Flooring;
using DravoVik.Sockets;
using DravoVik.Trashing;

namespace DravoVik.Pieces
{
	/// <summary>
	/// A pooled playset piece, keyed by its SKU.
	/// </summary>
	public interface IPiece : ISocketable, ISocket, IGrabbable, IAlignable, IFloorable, ITrashable
	{
		string SKU { get; }
	}
}
