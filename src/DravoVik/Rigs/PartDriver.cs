/*
 * Runs a part's springs and dock each rig update while registered with the nearest parent
 * RigDriver. UpdateDriver applies the rotation, scale and stretch springs in that order, each only
 * when present, and updates the dock last so it sees the springs' results. The dock is stored as a
 * MonoBehaviour so Unity can serialize it, exposed as IDock, with a deprecated PartDock view over
 * the same field.
 */
using UnityEngine;
using UnityEngine.Serialization;

using DravoVik.Core;
using DravoVik.Utils.PropertyAttributes;

namespace DravoVik.Rigs
{
	public class PartDriver : MonoBehaviour, IPartDriver
	{
		public int DriverPriority
		{
			get
			{
				return m_DriverPriority;
			}

			set
			{
				// Removal runs while the old priority is still set and re-adding runs after the
				// change, because the registry orders drivers with a priority comparer. Re-adding
				// happens only while active, and OnEnable covers the inactive case.
				if (m_DriverPriority != value)
				{
					DeregisterFromRigDriver(RigDriver);
					m_DriverPriority = value;

					if ((enabled) && (gameObject.activeInHierarchy))
					{
						RegisterWithRigDriver(RigDriver);
					}
				}
			}
		}

		public IDock Dock
		{
			get
			{
				// Returns null when the assigned behaviour does not implement IDock.
				return m_Dock as IDock;
			}
			set
			{
				// An IDock that is not a MonoBehaviour is stored as null.
				m_Dock = value as MonoBehaviour;
			}
		}

		[System.Obsolete("PartDock is deprecated, use Dock instead.")]
		public PartDock PartDock
		{
			get
			{
				return m_Dock as PartDock;
			}
			set
			{
				m_Dock = value;
			}
		}

		public RotationSpring RotationSpring
		{
			get
			{
				// An explicitly set spring is kept. Otherwise the same object is searched once.
				m_RotationSpring = m_RotationSpring ?? GetComponent<RotationSpring>();
				return m_RotationSpring;
			}
			set
			{
				m_RotationSpring = value;
			}
		}

		public ScaleSpring ScaleSpring
		{
			get
			{
				m_ScaleSpring = m_ScaleSpring ?? GetComponent<ScaleSpring>();
				return m_ScaleSpring;
			}
			set
			{
				m_ScaleSpring = value;
			}
		}

		public StretchSpring StretchSpring
		{
			get
			{
				m_StretchSpring = m_StretchSpring ?? GetComponent<StretchSpring>();
				return m_StretchSpring;
			}
			set
			{
				m_StretchSpring = value;
			}
		}

		private RigDriver RigDriver { get { m_RigDriver = m_RigDriver ?? GetComponentInParent<RigDriver>(); return m_RigDriver; } }

		[SerializeField]
		[Implements(typeof(MonoBehaviour), typeof(IDock))]
		[FormerlySerializedAs("m_PartDock")]
		private MonoBehaviour m_Dock;

		[SerializeField]
		private RotationSpring m_RotationSpring;

		[SerializeField]
		private ScaleSpring m_ScaleSpring;

		[SerializeField]
		private StretchSpring m_StretchSpring;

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
			
			if (ScaleSpring)
			{
				ScaleSpring.ApplySpring();
			}

			if (StretchSpring)
			{
				StretchSpring.ApplySpring();
			}

			if (Dock != null)
			{
				Dock.UpdateDock();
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
	}
}
