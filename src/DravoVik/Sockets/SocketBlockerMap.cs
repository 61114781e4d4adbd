using System.Collections.Generic;
using UnityEngine;

namespace DravoVik.Sockets
{
	/// <summary>
	/// Socket blocker map collects registered socket blockers.
	/// </summary>
	public class SocketBlockerMap : MonoBehaviour
	{
		private HashSet<SocketBlocker> m_Blockers;

		/// <summary>
		/// Tests whether the specified socket against the map's blockers.
		/// </summary>
		/// <returns><c>true</c>, if blocked, <c>false</c> otherwise.</returns>
		/// <param name="socket">Socket.</param>
		public bool IsBlocked (Socket socket)
		{
			return socket && IsBlocked(socket.Position, socket.Layer.Rank);
		}

		/// <summary>
		/// Tests whether the specified point and rank against the map's blockers.
		/// </summary>
		/// <returns><c>true</c>, if blocked, <c>false</c> otherwise.</returns>
		/// <param name="point">Point.</param>
		/// <param name="rank">Rank.</param>
		public bool IsBlocked (Vector2 point, int rank)
		{
			// A set with no blockers, or none registered, blocks nothing.
			foreach (SocketBlocker blocker in Blockers) {
				if (blocker.IsBlocking(point, rank)) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Tests whether the specified point and rank against the map's blockers
		/// which don't allow eating.
		/// </summary>
		/// <returns><c>true</c>, if blocked, <c>false</c> otherwise.</returns>
		/// <param name="point">Point.</param>
		/// <param name="rank">Rank.</param>
		public bool IsEaterBlocked (Vector2 point, int rank)
		{
			// Unlike IsBlocked, a blocker that allows eating is ignored here, so a point covered
			// only by such blockers counts as free.
			foreach (SocketBlocker blocker in Blockers) {
				if (blocker.IsBlocking(point, rank) && !blocker.AllowsEating) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Add the specified socket blocker.
		/// </summary>
		/// <param name="blocker">Blocker.</param>
		public void Add (SocketBlocker blocker)
		{
			Blockers.Add(blocker);
		}

		/// <summary>
		/// Remove the specified socket blocker.
		/// </summary>
		/// <param name="blocker">Blocker.</param>
		public void Remove (SocketBlocker blocker)
		{
			Blockers.Remove(blocker);
		}

		private HashSet<SocketBlocker> Blockers {
			get {
				// A set keeps repeated Add calls from the same blocker as a single entry, and
				// removing an absent blocker does nothing.
				m_Blockers = m_Blockers ?? new HashSet<SocketBlocker>();
				return m_Blockers;
			}
		}
	}
}
