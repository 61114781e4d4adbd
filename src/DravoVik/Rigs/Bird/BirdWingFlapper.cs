/*
 * Flaps a Rotatable through a sine cycle counted in calls rather than time. Each UpdateFlapper
 * first eases Amount toward TargetAmount, then advances a frame counter and writes the angle
 * scaled by the eased Amount. The cycle therefore speeds up or slows with the calling rate.
 */
using UnityEngine;

using DravoVik.Core;

namespace DravoVik.Rigs.Bird
{
	public class BirdWingFlapper : MonoBehaviour
	{
		private int FrameCount { get; set; }
		/// <summary>
		/// When unassigned, the Rotatable is looked up on this object or its parents.
		/// </summary>
		private Rotatable Rotatable { get { m_Rotatable = m_Rotatable ?? GetComponentInParent<Rotatable>(); return m_Rotatable; } }

		[Header("Components")]
		[SerializeField]
		private Rotatable m_Rotatable;

		[Header("Input")]
		[Range(0f, 1f)]
		[SerializeField]
		private float m_Amount;

		[Range(0f, 1f)]
		[SerializeField]
		private float m_TargetAmount;

		[Header("Settings")]
		[SerializeField]
		private bool m_IsInverted;

		[Range(0f, 1f)]
		[SerializeField]
		private float m_AmountResponse;

		[Range(0f, 120f)]
		[SerializeField]
		private float m_Range;

		[Range(1, 15)]
		[SerializeField]
		private int m_Period;

		public float Amount { get { return m_Amount; } set { m_Amount = Mathf.Clamp01(value); } }
		public float TargetAmount { get { return m_TargetAmount; } set { m_TargetAmount = Mathf.Clamp01(value); } }

		public void UpdateFlapper()
		{
			UpdateAmount();
			UpdateRotation();
		}

		private void UpdateAmount()
		{
			// Exponential easing. With a response of 0.2, Amount goes 0 to 0.2, then 0.36, toward
			// a target of 1. A response of 0 never moves and 1 jumps straight to the target.
			Amount += m_AmountResponse * (TargetAmount - Amount);
		}

		private void UpdateRotation()
		{
			int sign = m_IsInverted ? -1 : 1;
			float range = Amount * m_Range;

			// The counter wraps at m_Period, which the inspector keeps at 1 or more, so one flap
			// lasts m_Period calls.
			FrameCount = (FrameCount + 1) % m_Period;

			float phase = FrameCount / (1f * m_Period);
			// The angle swings between 0 and twice the range, not around zero. With a range of 30
			// and a period of 4, it steps 60, 30, 0, 30. Inversion mirrors the angle.
			float angle = sign * range * (1f + Mathf.Sin(phase * 2f * Mathf.PI));

			Rotatable.Degrees = angle;
		}
	}
}
