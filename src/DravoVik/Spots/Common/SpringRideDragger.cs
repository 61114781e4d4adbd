using UnityEngine;
using DravoVik.Core;

namespace DravoVik.Spots.Common {

/// <summary>
/// Drags a <see cref="Rotatable"/> or <see cref="Stretchable"/> in a springy, yet limited, manner.
/// </summary>
/// <seealso cref="SpringRideDriver"/>
public class SpringRideDragger : MonoBehaviour {

  #region Editor settings

  // Rotatable or Stretchable dependency. Only implements a few things unlike full inheritance.

  [SerializeField] private Rotatable  m_Rotatable;

  [SerializeField] private Stretchable m_Stretchable;

  // Grabbable dependency. Only implements a few things unlike full inheritance.

  [SerializeField] private Grabbable m_Grabbable;

  // Spring force settings.

  [Range(0f, 1f)]
  [SerializeField] private float m_Strength = 0.2f;

  [Range(0f, 1f)]
  [SerializeField] private float m_Damping   = 0.2f;

  [Range(0f, 1f)]
  [SerializeField] private float m_Limit     = 0.5f;

  #endregion

  /// <summary>
  /// Updates the dragging of the <see cref="Rotatable"/> or <see cref="Stretchable"/>.
  /// </summary>
  public void UpdateDragger() {
    if (IsGrabbed) {
      // The pull target is clamped to m_Limit from where the grab began, so dragging far away only
      // stretches the ride that far.
      var distance = Vector2.ClampMagnitude(Grabbable.TouchPosition - GrabOrigin, m_Limit);
      var position = GrabOrigin + distance;
      // The grab offset is subtracted so the ride's grabbed point, not its origin, springs to the
      // target.
      var force    = m_Strength * (position - Grabbable.Position - Grabbable.GrabOffset);

      if (Stretchable) {
        Stretchable.ApplyForce(force);
        // Damping of 0.2 keeps 80% of the velocity each update, so the spring settles instead of
        // oscillating.
        Stretchable.DistanceVelocity *= (1f - m_Damping);
      }

      // Both a stretchable and a rotatable may be set, and each then receives the same force.
      if (Rotatable) {
        Rotatable.ApplyForce(force);
        Rotatable.AngularVelocity *= (1f - m_Damping);
      }
    }
  }

  /// <inheritdoc cref="ISpotDriver.DriverPriority" />
  public int DriverPriority { get { return 0; } }

  #region Internals

  private bool IsGrabbed { get { return Grabbable && Grabbable.IsGrabbed; } }

  private Vector2 GrabOrigin { get; set; }

  #endregion

  #region Components

  private Rotatable Rotatable {
    get {
      return m_Rotatable;
    }
  }

  private Stretchable Stretchable {
    get {
      return m_Stretchable;
    }
  }

  private Grabbable Grabbable {
    get {
      return m_Grabbable;
    }
  }

  #endregion

  #region MonoBehaviour

  private void OnEnable() {
    SubscribeToGrabbable(Grabbable);
  }

  private void OnDisable() {
    UnsubscribeFromGrabbable(Grabbable);
  }

  #endregion

  #region Grabbable

  private void OnGrab(Grabbable grabbable, PelneTra.Touch touch) {
    // The origin is fixed at the touch point when the grab starts and anchors the limit until the
    // next grab.
    GrabOrigin = grabbable.TouchPosition;
  }

  private void SubscribeToGrabbable(Grabbable grabbable) {
    // Unsubscribing first keeps the handler from being added twice when the component is enabled
    // again.
    UnsubscribeFromGrabbable(grabbable);
    if (grabbable) {
      grabbable.OnGrab += OnGrab;
    }
  }

  private void UnsubscribeFromGrabbable(Grabbable grabbable) {
    if (grabbable) {
      grabbable.OnGrab -= OnGrab;
    }
  }

  #endregion
}

} // namespace DravoVik.Spots.Common
