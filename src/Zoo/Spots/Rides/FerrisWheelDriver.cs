/*
 * Drives a spinning wheel each frame as a spot driver, registered with SpotManager while enabled.
 * UpdateDriver runs in a fixed order: torque from a grabbed touch, a cap on angular speed,
 * friction, applying the velocity to the Rotatable, then each dock's update. Torque comes from the
 * signed angle between two points in the spindle's local space. That torque is reduced for points
 * between one and two spindle lengths out and is scaled by frame time. Snapping-force events and
 * enabling push the wheel through the same path.
 */
using System;
using UnityEngine;

using DravoVik.Core;
using DravoVik.Sockets;
using DravoVik.Rigs;
using DravoVik.Spots;
using DravoVik.Spots.Common;

namespace Zoo.Spots.Rides
{
	public class FerrisWheelDriver : MonoBehaviour, ISpotDriver
	{
		[Header("Docks")]
		[SerializeField] MoveableDock[] m_Docks = null;

		/// <summary>
		/// Filled lazily by Spindle, which searches inactive children too. InnerRadius, OuterRadius
		/// and ApplyFriction read this field directly, so Spindle must have been read first.
		/// </summary>
		[NonSerialized] Spinner m_Spindle;
		SnappingForce m_SnappingForce;

		[Header("Physics")]
		[Range(0, 1)]
		[SerializeField]
		[Tooltip("Friction applied to the angular velocity of the fan.")]
		float m_Friction = 0.01f;

		[Range(0, 30)]
		[SerializeField]
		[Tooltip("Maximum angular velocity of the fan in degrees per second.")]
		float m_MaxAngularVelocity = 15f;

		public int DriverPriority { get { return 0; } }

		/// <summary>
		/// Clamping comes before friction, so a speed above the cap is pulled down to it and then
		/// reduced again in the same update.
		/// </summary>
		public void UpdateDriver()
		{
			UpdateGrab();
			ClampVelocity();
			ApplyFriction();
			ApplyVelocity();
			UpdateDocks();
		}

		Spinner Spindle { get { return m_Spindle ?? (m_Spindle = GetComponentInChildren<Spinner>(true)); } }
		float InnerRadius { get { return m_Spindle.Rotatable.LocalLength * 1; } }
		float OuterRadius { get { return m_Spindle.Rotatable.LocalLength * 2; } }
		MoveableDock[] Docks { get { return m_Docks; } }
		/// <summary>
		/// The lookup result is assigned back on each access. If no SnappingForce exists, the
		/// search repeats on every call.
		/// </summary>
		SnappingForce SnappingForce { get { return m_SnappingForce = m_SnappingForce ?? GetComponentInChildren<SnappingForce>(); } }

		void Awake()
		{
			// Reading Spindle here also fills m_Spindle before OnEnable and the frame updates use
			// the field directly.
			if (Spindle.Camera == null)
			{
				Debug.LogWarning("SpinnerDriver.Spindle.Camera is missing!");
			}
		}

		void OnEnable()
		{
			SpotManager.Instance.AddDriver(this);
			SubscribeToSnappingForce(SnappingForce);
			SpinOnEnable();
		}

		void OnDisable()
		{
			SpotManager.Instance.RemoveDriver(this);
			UnsubscribeFromSnappingForce(SnappingForce);
		}

		void SubscribeToSnappingForce(SnappingForce force)
		{
			// Removing the handler first means repeated subscription leaves only one handler
			// attached.
			UnsubscribeFromSnappingForce(force);
			if (force)
			{
				force.OnForceAt += OnForceAt;
			}
		}

		void UnsubscribeFromSnappingForce(SnappingForce force)
		{
			if (force)
			{
				force.OnForceAt -= OnForceAt;
			}
		}

		void SpinOnEnable() {
			// Right to down is a -90° signed angle, so the torque is -π/2 rad times deltaTime.
			// Both points have length 1, so with a spindle length of at least 1 the falloff is 1.
			ApplyTorque(Vector2.right, Vector2.down);
		}

		void ApplyFriction()
		{
			// Friction is applied per update, not per second. With 0.01, the speed drops by 1%
			// each frame.
			m_Spindle.Rotatable.AngularVelocity *= 1 - m_Friction;
		}

		void ApplyVelocity()
		{
			Spindle.Rotatable.ApplyVelocity();
		}

		void ClampVelocity()
		{
			var v = Spindle.Rotatable.AngularVelocity;
			// The cap takes the sign of v, so it limits both directions. It is converted from
			// degrees to radians, so 15 becomes about 0.262 rad/s.
			var max = m_MaxAngularVelocity * Mathf.Deg2Rad * Mathf.Sign(v);
			if (Mathf.Abs(v) > Mathf.Abs(max))
			{
				// The difference between the cap and the current speed is passed as torque. For
				// example, v = 0.4 against a cap of 0.262 gives -0.138.
				Spindle.Rotatable.ApplyTorque(max - v);
			}
		}

		void UpdateGrab()
		{
			if (Spindle.Grabbable.IsGrabbed) { ApplyTorque(Spindle.Grabbable); }
		}

		void OnForceAt(Vector2 force, Vector2 point)
		{
			// point seems to rotate realitve to the cart as it moves
			point = Vector2.up;
			// With point fixed at up, the angle depends only on the force's direction. Through the
			// falloff, the torque also depends on the larger of the force's length and 1.
			ApplyTorque(force, point);
		}

		void ApplyTorque(Vector2 p1, Vector2 p2)
		{
			var angle = GetSignedAngle(p1, p2);
			var falloff = GetFalloff(p1, p2, InnerRadius, OuterRadius);
			var torque = angle * falloff * UnityEngine.Time.deltaTime;
			Spindle.Rotatable.ApplyTorque(torque);
		}

		void ApplyTorque(Grabbable grabbable)
		{
			if (Spindle.Camera != null)
			{
				// The previous and current touch positions go from screen to world to
				// spindle-local space. The angle the finger sweeps around the spindle's origin
				// becomes the torque.
				ApplyTorque(
					(Vector2)Spindle.Transform.InverseTransformPoint(Spindle.Camera.ScreenToWorldPoint(grabbable.Touch.PreviousPosition)),
					(Vector2)Spindle.Transform.InverseTransformPoint(Spindle.Camera.ScreenToWorldPoint(grabbable.Touch.Position))
				);
			}
		}

		void ApplyTorque(Moveable moveable)
		{
			ApplyTorque(
				(Vector2)Spindle.Transform.InverseTransformPoint(moveable.Position - moveable.Velocity),
				(Vector2)Spindle.Transform.InverseTransformPoint(moveable.Position)
			);
		}

		static float GetFalloff(Vector2 v1, Vector2 v2, float innerRadius, float outerRadius)
		{
			var distance = Mathf.Max(v1.magnitude, v2.magnitude);
			// For example, with inner 1, outer 2 and a farthest point at 1.5, the factor is 0.5
			// and the falloff 0.5. Points at or inside 1 get full torque, and points at or beyond
			// 2 get none.
			var factor = Mathf.Clamp01((distance - innerRadius) / (outerRadius - innerRadius));
			return 1 - factor;
		}

		static float GetSignedAngle(Vector2 v1, Vector2 v2)
		{
			var angle = Vector2.Angle(v1, v2);
			// A negative z of the cross product means clockwise. For example, right to up gives
			// +π/2 and right to down gives -π/2.
			var sign = Vector3.Cross(v1, v2).z < 0 ? -1 : 1;
			return angle * sign * Mathf.Deg2Rad;
		}

		void UpdateDocks() {
			// Docks is the serialized array. If it is left null, the foreach throws.
			foreach(var dock in Docks) { dock.UpdateDock(); }
		}
	}
}
