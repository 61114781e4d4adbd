/*
 * Keeps a scene-wide set of RigDrivers and updates each one when UpdateRigs is called. The set is
 * unordered and holds each rig once.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DravoVik.Rigs
{
	public class RigManager : MonoBehaviour
	{
		/// <summary>
		/// The instance is found by a scene search and cached. While none exists, every access
		/// searches again.
		/// </summary>
		public static RigManager Instance { get { s_Instance = s_Instance ?? FindObjectOfType<RigManager>(); return s_Instance; } }
		private static RigManager s_Instance;

		/// <summary>
		/// Only the cached instance clears the cache, so destroying an extra manager leaves it
		/// intact.
		/// </summary>
		private static void OnDestroy(RigManager instance)
		{
			if (s_Instance == instance)
			{
				s_Instance = null;
			}
		}

		private HashSet<RigDriver> RigDrivers { get { m_RigDrivers = m_RigDrivers ?? new HashSet<RigDriver>(); return m_RigDrivers; } }

		private HashSet<RigDriver> m_RigDrivers;

		public void Add(RigDriver rigDriver)
		{
			RigDrivers.Add(rigDriver);
		}

		public void Remove(RigDriver rigDriver)
		{
			RigDrivers.Remove(rigDriver);
		}

		public void UpdateRigs()
		{
			foreach (var rigDriver in RigDrivers)
			{
				rigDriver.UpdateRig();
			}
		}

		private void OnDestroy()
		{
			OnDestroy(this);
		}
	}
}
