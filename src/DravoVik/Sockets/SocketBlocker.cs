using System.Collections.Generic;
using UnityEngine;
using TalsaVio.Depth;

namespace DravoVik.Sockets
{
	/// <summary>
	/// Socket blocker.
	/// </summary>
	public class SocketBlocker : MonoBehaviour
	{
		[SerializeField]
		private bool m_AllowsEating;

		private Collider2D[] m_Colliders;
		private Layer m_Layer;
		private SocketBlockerMap m_Map;
		
		#region properties

		public bool AllowsEating { get { return m_AllowsEating; } }

		/// <summary>
		/// Tests whether the specified socket against the blocker's colliders.
		/// </summary>
		/// <returns><c>true</c>, if blocked, <c>false</c> otherwise.</returns>
		/// <param name="socket">Socket.</param>
		public bool IsBlocking (Socket socket)
		{
			return socket && IsBlocking(socket.Position, socket.Layer.Rank);
		}

		/// <summary>
		/// Tests whether the specified point and rank against the blocker's colliders.
		/// </summary>
		/// <returns><c>true</c>, if blocked, <c>false</c> otherwise.</returns>
		/// <param name="point">Point.</param>
		/// <param name="rank">Rank.</param>
		public bool IsBlocking (Vector2 point, int rank)
		{
			bool result = false;
			// Test colliders if blocker has precedence.
			if (rank < Layer.Rank) {
				foreach (Collider2D collider in Colliders) {
					result = HitTest(collider, point);
					if (result) {
						break;
					}
				}
			}
			return result;
		}

		private Collider2D[] Colliders {
			get {
				// The collider array is cached on first use, so colliders added under this object
				// later are not tested.
				m_Colliders = m_Colliders ?? GetComponentsInChildren<Collider2D>();
				return m_Colliders;
			}
		}

		private Layer Layer {
			get {
				m_Layer = m_Layer ?? GetComponentInParent<Layer>();
				return m_Layer;
			}
		}

		private SocketBlockerMap Map {
			get {
				m_Map = m_Map ?? GetComponentInParent<SocketBlockerMap>();
				return m_Map;
			}
		}

		#endregion

		#region MonoBehaviour

		/// <summary>
		/// Registers with the map found in the parents each time it is enabled and leaves it on
		/// disable; with no map in the parents the blocker is never queried through a map.
		/// </summary>
		private void OnEnable ()
		{
			// Disable blocker's colliders to avoid interfering
			// with common raycast-based custodian.
			SetCollidersEnabled(false);
			RegisterWithMap(Map);
		}

		private void OnDisable ()
		{
			DeregisterFromMap(Map);
		}

		#endregion

		#region private methods

		private void SetCollidersEnabled (bool value)
		{
			foreach (Collider2D collider in Colliders) {
				collider.enabled = value;
			}
		}

		private bool HitTest (Collider2D collider, Vector2 point)
		{
			// Colliders are kept disabled between tests, so each one is enabled only for its own
			// OverlapPoint check and then disabled again.
			collider.enabled = true;
			bool result = collider.OverlapPoint(point);
			collider.enabled = false;
			return result;
		}

		private void RegisterWithMap (SocketBlockerMap map)
		{
			if(map) {
				map.Add(this);
			}
		}

		private void DeregisterFromMap (SocketBlockerMap map)
		{
			if (map) {
				map.Remove(this);
			}
		}
		
		#endregion
	}
}
