/*
 * Drives every TorqueRouting below this object with a square-wave torque. Each UpdateBehaviour
 * call first advances a phase that wraps within [0, 1), then applies the torque for that phase, so
 * the torque always reflects the newly stepped phase. OnEnable seeds the phase from the start
 * phase.
 */
using UnityEngine;

using DravoVik.Core;

namespace DravoVik.Rigs.Behaviours
{
	public class PeriodicTorque : MonoBehaviour, IRigBehaviour
	{
		[Range(0f, 0.1f)]
		[SerializeField]
		private float m_Amp;

		[Range(0f, 1f)]
		[SerializeField]
		private float m_Freq;

		[Range(0f, 1f)]
		[SerializeField]
		private float m_DutyCycle;

		[Range(0f, 1f)]
		[SerializeField]
		private float m_StartPhase;

		[SerializeField]
		private bool m_RandomizePhase;

		private float Phase { get; set; }
		/// <summary>
		/// The children are searched once on first access and then cached, so TorqueRouting
		/// components added later are not driven.
		/// </summary>
		private TorqueRouting[] Targets { get { m_Targets = m_Targets ?? GetComponentsInChildren<TorqueRouting>(); return m_Targets; } }
		private TorqueRouting[] m_Targets;

		public void Activate()
		{

		}

		public void Deactivate()
		{

		}

		public void UpdateBehaviour()
		{
			UpdatePhase();
			ApplyMotion();
		}

		private void OnEnable()
		{
			InitPhase();
		}

		private void InitPhase()
		{
			// With randomizing on, the start phase is scaled by a random factor in [0, 1], so it
			// can land anywhere from 0 up to m_StartPhase.
			Phase = m_StartPhase * (m_RandomizePhase ? Random.value : 1f);
		}

		private void UpdatePhase()
		{
			Phase += UnityEngine.Time.fixedDeltaTime * m_Freq;
			// Keeps only the fractional part. For example, 0.95 + 0.1 = 1.05 wraps to 0.05.
			Phase -= Mathf.Floor(Phase);
		}

		private void ApplyMotion()
		{
			// Torque is on for the first m_DutyCycle of each half-cycle. With duty 0.2 and phase
			// 0.6, 0.6 % 0.5 = 0.1 < 0.2, and Sign(-0.1) gives -m_Amp. A duty of 0.5 or more keeps
			// it on throughout.
			if (Phase % 0.5f < m_DutyCycle)
			{
				var torque = m_Amp * Mathf.Sign(0.5f - Phase);

				foreach (var target in Targets)
				{
					target.ApplyTorque(torque);
				}
			}
		}
	}
}
