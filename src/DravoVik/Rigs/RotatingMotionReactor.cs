/*
 * Pushes a RotationSpring against its Moveable's motion by feeding it the negated acceleration
 * each time the Moveable reports one. The subscription follows the component's enable state.
 * Assigning MotionSource moves the handler to the new source, and when unassigned the source is
 * looked up in the parents.
 */
using UnityEngine;

using DravoVik.Core;

namespace DravoVik.Rigs
{
	public class RotatingMotionReactor : MonoBehaviour
	{
		public Moveable MotionSource
		{
			get
			{
				m_MotionSource = m_MotionSource ?? GetComponentInParent<Moveable>();
				return m_MotionSource;
			}
			set
			{
				// Detaching from the old source first keeps it from calling this component after
				// the swap.
				UnsubscribeFromMoveable(m_MotionSource);
				m_MotionSource = value;

				// While inactive, only the field changes, and OnEnable subscribes later.
				if ((enabled) && (gameObject.activeInHierarchy))
				{
					SubscribeToMoveable(m_MotionSource);
				}
			}
		}

		public RotationSpring Spring { get { m_Spring = m_Spring ?? GetComponent<RotationSpring>(); return m_Spring; } }

		[SerializeField]
		private Moveable m_MotionSource;

		[SerializeField]
		private RotationSpring m_Spring;

		private void OnEnable()
		{
			SubscribeToMoveable(MotionSource);
		}

		private void OnDisable()
		{
			UnsubscribeFromMoveable(MotionSource);
		}

		private void OnAccelerate(Moveable moveable, Vector2 acceleration)
		{
			ApplyReaction(Spring, acceleration);
		}

		private void SubscribeToMoveable(Moveable moveable)
		{
			// Removing first means repeated calls never leave the handler attached twice.
			UnsubscribeFromMoveable(moveable);

			if (moveable)
			{
				moveable.OnDidAccelerate += OnAccelerate;
			}
		}

		private void UnsubscribeFromMoveable(Moveable moveable)
		{
			if (moveable)
			{
				moveable.OnDidAccelerate -= OnAccelerate;
			}
		}

		private void ApplyReaction(RotationSpring spring, Vector2 acceleration)
		{
			if (spring)
			{
				// An acceleration of (2,0) becomes a force of (-2,0).
				spring.ApplyForce(-acceleration);
			}
		}
	}
}
