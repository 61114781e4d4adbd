/*
 * Holds the part drivers of one rig and updates them in priority order when UpdateRig is called.
 * It adds itself to the scene's RigManager while enabled.
 */
using UnityEngine;

using DravoVik.Utils.Collections;

namespace DravoVik.Rigs
{
	public class RigDriver : MonoBehaviour
	{
		public void Add(IPartDriver driver)
		{
			PartDrivers.Add(driver);
		}

		public void Remove(IPartDriver driver)
		{
			PartDrivers.Remove(driver);
		}

		public void UpdateRig()
		{
			PartDrivers.Update();
		}

		private PartDriverRegistry PartDrivers { get { m_PartDrivers = m_PartDrivers ?? new PartDriverRegistry(); return m_PartDrivers; } }

		private PartDriverRegistry m_PartDrivers;

		private void OnEnable()
		{
			// With no RigManager in the scene, this rig is not registered and is not updated by a
			// manager.
			if (RigManager.Instance)
			{
				RigManager.Instance.Add(this);
			}
		}

		private void OnDisable()
		{
			if (RigManager.Instance)
			{
				RigManager.Instance.Remove(this);
			}
		}

		private class PartDriverRegistry
		{
			public void Add(IPartDriver driver)
			{
				Drivers.Add(driver);
			}

			public void Remove(IPartDriver driver)
			{
				Drivers.Remove(driver);
			}

			public void Update()
			{
				foreach (var driver in Drivers.Contents)
				{
					driver.UpdateDriver();
				}
			}

			/// <summary>
			/// Created lazily with this class's comparer.
			/// </summary>
			private SortedSet<IPartDriver> Drivers { get { m_Drivers = m_Drivers ?? new SortedSet<IPartDriver>(Compare); return m_Drivers; } }

			private SortedSet<IPartDriver> m_Drivers;

			// NOTE Sorted from highest to lowest priority.
			private int Compare(IPartDriver x, IPartDriver y)
			{
				var diff = (y.DriverPriority - x.DriverPriority);

				// The difference is reduced to -1, 0 or 1. For x = 5 and y = 2, the difference is
				// -3, which clamps to 1 and returns -1, so x comes first. Equal priorities return
				// 0.
				float value = Mathf.Sign(diff) * Mathf.Ceil(Mathf.Clamp01(Mathf.Abs(diff)));
				return (int) value;
			}
		}
	}
}
