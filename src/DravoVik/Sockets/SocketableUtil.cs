using UnityEngine;

namespace DravoVik.Sockets
{
	/// <summary>
	/// ISocketable Util methods.
	/// </summary>
	public class SocketableUtil
	{
		/// <summary>
		/// Gets the socketable of an ISocketable object
		/// </summary>
		/// <returns>The socketable component or null.</returns>
		/// <param name="item">object to test.</param>
		public static Socketable GetSocketable (object item)
		{
			// Returns null for null input or for any object that is not an ISocketable.
			return (item is ISocketable) ? (item as ISocketable).Socketable : null;
		}
	}
}
