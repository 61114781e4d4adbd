/*
 * Runs one wing's flap and spring each rig update while registered with the nearest parent
 * RigDriver. The flapper writes the wing angle before the spring is applied. Unlike the other part
 * drivers, neither component is null-checked, so both must be present on this object.
 */
using UnityEngine;

using DravoVik.Core;

namespace DravoVik.Rigs.Bird
{
	public class BirdWingDriver : MonoBehaviour, IPartDriver
	{
		public int DriverPriority { get { return m_DriverPriority; } }
		public RotationSpring Spring { get { m_Spring = m_Spring ?? GetComponent<RotationSpring>(); return m_Spring; } }
		private BirdWingFlapper Flapper { get { m_Flapper = m_Flapper ?? GetComponent<BirdWingFlapper>(); return m_Flapper; } }
		/// <summary>
		/// Cached after the first parent search. When none is found, the wing is never registered.
		/// </summary>
		private RigDriver RigDriver { get { m_RigDriver = m_RigDriver ?? GetComponentInParent<RigDriver>(); return m_RigDriver; } }

		[SerializeField]
		private BirdWingFlapper m_Flapper;

		[SerializeField]
		private RotationSpring m_Spring;

		/// <summary>
		/// Higher values are updated earlier within the RigDriver.
		/// </summary>
		[Range(-10, 10)]
		[SerializeField]
		private int m_DriverPriority;

		private RigDriver m_RigDriver;

		public void UpdateDriver()
		{
			Flapper.UpdateFlapper();
			Spring.ApplySpring();
		}

		private void OnEnable()
		{
			RegisterWithRigDriver(RigDriver);
		}

		private void OnDisable()
		{
			DeregisterFromRigDriver(RigDriver);
		}

		private void RegisterWithRigDriver(RigDriver driver)
		{
			if (driver)
			{
				driver.Add(this);
			}
		}

		private void DeregisterFromRigDriver(RigDriver driver)
		{
			if (driver)
			{
				driver.Remove(this);
			}
		}
	}
}
