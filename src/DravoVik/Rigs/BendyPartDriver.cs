/*
 * Updates a bendable part once per RigDriver update, registered with the nearest parent RigDriver
 * while enabled. UpdateDriver applies the rotation and stretch springs first, then copies their
 * results onto the BendyMesh and finally updates the dock. The mesh must be written after the
 * springs, or it would show the previous step's bend and scale. Every component is optional and is
 * skipped when absent.
 */
using UnityEngine;

using DravoVik.Core;
using DravoVik.Effects.Bendy;

namespace DravoVik.Rigs
{
	public class BendyPartDriver : MonoBehaviour, IPartDriver
	{
		public int DriverPriority { get { return m_DriverPriority; } }
		public BendyDock BendyDock { get { return m_BendyDock; } }
		public BendyMesh BendyMesh { get { return m_BendyMesh; } }
		/// <summary>
		/// The serialized reference wins; when unset, the same object is searched on first access
		/// and the result is cached.
		/// </summary>
		public RotationSpring RotationSpring { get { m_RotationSpring = m_RotationSpring ?? GetComponent<RotationSpring>(); return m_RotationSpring; } }
		public StretchSpring StretchSpring { get { m_StretchSpring = m_StretchSpring ?? GetComponent<StretchSpring>(); return m_StretchSpring; } }

		/// <summary>
		/// When no RigDriver exists among the parents, registration and deregistration are skipped
		/// and UpdateDriver is never called by a rig.
		/// </summary>
		private RigDriver RigDriver { get { m_RigDriver = m_RigDriver ?? GetComponentInParent<RigDriver>(); return m_RigDriver; } }

		[SerializeField]
		private BendyDock m_BendyDock;

		[SerializeField]
		private BendyMesh m_BendyMesh;

		[SerializeField]
		private RotationSpring m_RotationSpring;

		[SerializeField]
		private StretchSpring m_StretchSpring;

		/// <summary>
		/// Drivers with higher values are updated earlier within their RigDriver.
		/// </summary>
		[Range(-10, 10)]
		[SerializeField]
		private int m_DriverPriority;

		private RigDriver m_RigDriver;

		public void UpdateDriver()
		{
			if (RotationSpring)
			{
				RotationSpring.ApplySpring();
			}

			if (StretchSpring)
			{
				StretchSpring.ApplySpring();
			}

			UpdateBendyMesh(BendyMesh, RotationSpring, StretchSpring);

			if (BendyDock)
			{
				BendyDock.UpdateDock();
			}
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

		private void UpdateBendyMesh(BendyMesh bendyMesh, RotationSpring rotationSpring, StretchSpring stretchSpring)
		{
			if (bendyMesh)
			{
				if (stretchSpring && stretchSpring.Stretchable)
				{
					// The mesh takes the stretchable's local scale directly rather than
					// accumulating it.
					bendyMesh.Transform.localScale = stretchSpring.Stretchable.Transform.localScale;
				}

				if (rotationSpring && rotationSpring.Rotatable)
				{
					// Bend is degrees per unit length. For example, 30 degrees over a length of 60
					// gives a BendAmount of 0.5.
					bendyMesh.BendAmount = rotationSpring.Rotatable.Degrees / rotationSpring.Rotatable.Length;
				}
			}
		}
	}
}
