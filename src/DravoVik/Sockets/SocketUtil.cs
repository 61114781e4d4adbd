using UnityEngine;

namespace DravoVik.Sockets
{
	/// <summary>
	/// ISocket Util methods.
	/// </summary>
	public class SocketUtil
	{
		/// <summary>
		/// Gets the socket of an ISocket object
		/// </summary>
		/// <returns>The socket component or null.</returns>
		/// <param name="item">object to test.</param>
		public static Socket GetSocket (object item)
		{
			return (item is ISocket) ? (item as ISocket).Socket : null;
		}

		/// <summary>
		/// Gets the nested child count.
		/// </summary>
		/// <returns>The nested child count.</returns>
		/// <param name="item">ISocket item.</param>
		public static int GetNestedChildCount (object item)
		{
			Socket socket = GetSocket(item);
			return socket ? socket.NestedChildCount : 0;
		}

		/// <summary>
		/// Gets the nested child mass.
		/// </summary>
		/// <returns>The nested child mass.</returns>
		/// <param name="item">ISocket item.</param>
		public static float GetNestedChildMass (object item)
		{
			Socket socket = GetSocket(item);
			return socket ? socket.NestedChildMass : 0;
		}
	}
}
