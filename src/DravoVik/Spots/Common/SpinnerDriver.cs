using UnityEngine;
using DravoVik.Core;
using DravoVik.Sockets;

namespace DravoVik.Spots.Common {

/// <summary>
/// Applies torque on a <see cref="Spinner"/>'s rotatable when a moveable or grabbable is in contact
/// to simulate dragging in the direction of the contact.
/// </summary>
/// <seealso cref="Spinner"/>
/// <remarks>Attach this to the host of the <see cref="Spinner"/>.</remarks>
public class SpinnerDriver : MonoBehaviour, ISpotDriver {

  [Header("Sockets")]

  [Tooltip("The air socket.")]
  [SerializeField] private Socket m_AirSocket;

  [Tooltip("The hand socket.")]
  [SerializeField] private Socket m_HandSocket;

  #region Tuneable defaults

  [Header("Physics")]

  [Tooltip("Friction applied to the angular velocity of the fan.")]
  [Range(0f, 1f)]
  [SerializeField] private float m_Friction = 0.01f;

  [Tooltip("Maximum angular velocity of the fan in degrees per second.")]
  [Range(0f, 30f)]
  [SerializeField] private float m_MaxAngularVelocity = 15f;

  #endregion

  #region ISpotDriver

  /// <inheritdoc />
  public int DriverPriority { get { return 0; } }

  /// <inheritdoc />
  /// <remarks>Obeys the effect of <see cref="Time.timeScale"/>.</remarks>
  public void UpdateDriver() {
    // Torque from air, hand and grab is summed first so the clamp and friction act on the combined
    // velocity; moving the clamp after ApplyVelocity would let one frame spin past the maximum.
    UpdateAir();
    UpdateHand();
    UpdateGrab();

    // Clamping before friction means the friction still shaves the clamped value, so the applied
    // velocity ends slightly below the maximum.
    ClampVelocity();
    ApplyFriction();
    ApplyVelocity();
  }

  #endregion

  #region Spindle

  [System.NonSerialized]
  private Spinner m_Spindle;

  private Spinner Spindle {
    get {
      // Searches inactive children too, so a spinner under a disabled child is still found; the
      // result is cached once non-null.
      m_Spindle = m_Spindle ?? GetComponentInChildren<Spinner>(true);
      return m_Spindle;
    }
  }

  #endregion

  #region Radii

  /// <summary>
  /// The radii scale with the rotatable's length: for a length of 2, pushes inside 2 units get full
  /// strength and fade to zero at 4 units.
  /// </summary>
  private float InnerRadius { get { return m_Spindle.Rotatable.LocalLength * 1f; } }

  private float OuterRadius { get { return m_Spindle.Rotatable.LocalLength * 2f; } }

  #endregion

  #region MonoBehaviour

  private void Awake() {
    if (Spindle.Camera == null) Debug.LogWarning("SpinnerDriver.Spindle.Camera is missing!");
    if (m_AirSocket == null) Debug.LogWarning("SpinnerDriver.AirSocket is missing!");
    if (m_HandSocket == null) Debug.LogWarning("SpinnerDriver.HandSocket is missing!");
  }

  private void OnEnable() {
    SpotManager.Instance.AddDriver(this);
  }

  private void OnDisable() {
    SpotManager.Instance.RemoveDriver(this);
  }

  #endregion

  /// <summary>
  /// Friction of 0.01 keeps 99% of the velocity each update, so decay is per update rather than per
  /// second.
  /// </summary>
  private void ApplyFriction() {
    m_Spindle.Rotatable.AngularVelocity *= (1f - m_Friction);
  }

  private void ApplyVelocity() {
    Spindle.Rotatable.ApplyVelocity();
  }

  private void ClampVelocity() {
    var angularVelocity = Spindle.Rotatable.AngularVelocity;

    // The limit takes the sign of the current velocity, so the torque below pulls the velocity
    // back to the limit in either direction. For 15 degrees per second the limit is about 0.26
    // radians.
    var maxAngularVelocity = 
      (m_MaxAngularVelocity    * Mathf.Deg2Rad) *
      (Mathf.Sign(angularVelocity));

    // Below the limit no torque is applied, so slow spins are left untouched.
    if (Mathf.Abs(angularVelocity) > Mathf.Abs(maxAngularVelocity)) {
      Spindle.Rotatable.ApplyTorque(maxAngularVelocity - angularVelocity);
    }
  }

  #region Update

  private void UpdateAir() {
    if (m_AirSocket != null) {
      foreach (var piece in m_AirSocket.GetContents()) {
        ApplyTorque(piece.Moveable);
      }
    }
  }

  private void UpdateGrab() {
    if (Spindle.Grabbable.IsGrabbed) {
      ApplyTorque(Spindle.Grabbable);
    }
  }

  private void UpdateHand() {
    if (m_HandSocket != null) {
      foreach (var piece in m_HandSocket.GetContents()) {
        ApplyTorque(piece.Moveable);
      }
    }
  }

  #endregion

  #region Apply torque

  /// <summary>
  /// Applies torque on the <see cref="Spinner"/>.
  /// </summary>
  /// <param name="p1">The starting point of the vector to apply.</param>
  /// <param name="p2">The end point of the vector to apply.</param>
  private void ApplyTorque(Vector2 p1, Vector2 p2) {
    // The swept angle is in radians and signed by direction, so a counter-clockwise swipe and a
    // clockwise swipe push opposite ways.
    var angle    = GetSignedAngle(p1, p2);
    var falloff  = GetFalloff(p1, p2, InnerRadius, OuterRadius);
    // Scaling by the frame's delta time makes the push follow Time.timeScale and stop when it is
    // zero.
    var torque   = angle * falloff * UnityEngine.Time.deltaTime;
    Spindle.Rotatable.ApplyTorque(torque);
  }

  /// <summary>
  /// Swipe-pulls the <see cref="Spinner"/> through the <see cref="Grabbable"/>
  /// when the <see cref="Grabbable"/> is grabbed.
  /// </summary>
  /// <param name="grabbable">The grabbable to apply torque with.</param>
  private void ApplyTorque(Grabbable grabbable) {
    // Without a camera a touch cannot be turned into world space, so the grab adds no torque.
    if (Spindle.Camera != null) {
      ApplyTorque(
        Spindle.Transform.InverseTransformPoint(Spindle.Camera.ScreenToWorldPoint(grabbable.Touch.PreviousPosition)),
        Spindle.Transform.InverseTransformPoint(Spindle.Camera.ScreenToWorldPoint(grabbable.Touch.Position)));
    }
  }

  /// <summary>
  /// Swipe-pushes the <see cref="Spinner"/> from the <see cref="Moveable"/>.
  /// </summary>
  /// <param name="moveable">The moveable to apply torque with.</param>
  private void ApplyTorque(Moveable moveable) {
    // The previous point is estimated as position minus velocity, so the swept angle assumes
    // velocity is a per-update displacement.
    ApplyTorque(
      Spindle.Transform.InverseTransformPoint(moveable.Position - moveable.Velocity),
      Spindle.Transform.InverseTransformPoint(moveable.Position));
  }

  #endregion

  #region Torque utils

  /// <summary>
  /// Returns the signed absolute falloff from <see cref="Vector2.zero"/> given two vectors and radii.
  /// </summary>
  /// <param name="v1">The starting vector.</param>
  /// <param name="v2">The ending vector.</param>
  /// <param name="innerRadius">When the vector is inside the inner radius, the falloff is <c>0.0</c>.</param>
  /// <param name="outerRadius">When the vector is outside the outer radius, the falloff is <c>1.0</c>.</param>
  /// <returns>The falloff factor of the absolute equivalent between the two vectors.</returns>
  private static float GetFalloff(Vector2 v1, Vector2 v2, float innerRadius, float outerRadius) {
    // The farther of the two points sets the falloff, so a swipe that leaves the outer radius gets
    // no torque.
    var magnitude = Mathf.Max(v1.magnitude, v2.magnitude);
    // With inner 1 and outer 2, a point at 1.5 gives fraction 0.5 and falloff 0.5; inside 1 the
    // falloff is 1, past 2 it is 0. Equal radii would divide by zero.
    var fraction  = Mathf.Clamp01((magnitude - innerRadius) / (outerRadius - innerRadius));
    var falloff   = 1f - fraction;
    return falloff;
  }

  /// <summary>
  /// Returns the signed angular difference between two vectors.
  /// </summary>
  /// <param name="v1">The first vector.</param>
  /// <param name="v2">The vector to measure against.</param>
  /// <returns>The angle difference between the two vectors.</returns>
  private static float GetSignedAngle(Vector2 v1, Vector2 v2) {
    var angle = Vector2.Angle(v1, v2);
    // The z of the cross product gives the turn direction, since Vector2.Angle is unsigned.
    var sign  = (Vector3.Cross(v1, v2).z < 0) ? -1 : 1;
    var value = angle * sign * Mathf.Deg2Rad;
    return value;
  }

  #endregion
}

} // namespace DravoVik.Spots.Common
