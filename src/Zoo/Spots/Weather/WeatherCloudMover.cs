using System.Collections.Generic;
using UnityEngine;

using DravoVik.Core;
using DravoVik.Sockets;

namespace Zoo.Spots.Weather {
/// <summary>
/// Moves a cloud that eases toward an unseen target point, both Moveables, with the target kept
/// inside a box of plus or minus m_Extents in local space. An outside caller must run UpdateMover
/// each step: gravity from socketed masses and lift change the target's velocity, active touches
/// override it, friction damps it, the box clamps it, then the target moves and the cloud follows.
/// Grab, release and pluck events keep a dictionary of touching grabbables and their grab offsets,
/// and snapping-force events push the target.
/// </summary>
public class WeatherCloudMover : MonoBehaviour {

  public void UpdateMover() {
    ApplyGravity();
    ApplyLift();
    DragTarget();
    ApplyFriction();
    ClampTarget();
    MoveTarget();
    MoveCloud();
  }

  [SerializeField] Moveable m_Cloud;
  Moveable Cloud => m_Cloud;

  [SerializeField] Moveable m_Target;
  Moveable Target => m_Target;

  [SerializeField] Vector2 m_Extents;

  [Range(0,1)] [SerializeField] float m_Response;
  [Range(0,1)] [SerializeField] float m_Friction;
  [Range(0,1)] [SerializeField] float m_Gravity;
  [Range(0,1)] [SerializeField] float m_Lift;
  [Range(0,100)] [SerializeField] float m_Mass;
  bool IsGrabbed => ActiveGrabbables.Keys.Count > 0;

  Dictionary<Grabbable, Vector2> m_ActiveGrabbables;
  Dictionary<Grabbable, Vector2> ActiveGrabbables {
    get{
      m_ActiveGrabbables = m_ActiveGrabbables ?? new Dictionary<Grabbable, Vector2>();
      return m_ActiveGrabbables;
    }
  }

  Grabbable m_Grabbable;
  Grabbable Grabbable {
    get{
      m_Grabbable = m_Grabbable ?? GetComponentInChildren<Grabbable>();
      return m_Grabbable;
    }
  }

  DetachOnPluck[] m_Plucks;
  DetachOnPluck[] Plucks {
    get {
      m_Plucks = m_Plucks ?? GetComponentsInChildren<DetachOnPluck>();
      return m_Plucks;
    }
  }

  SnappingForce m_SnappingForce;
  SnappingForce SnappingForce {
    get {
      m_SnappingForce = m_SnappingForce ?? GetComponentInChildren<SnappingForce>();
      return m_SnappingForce;
    }
  }

  /// <summary>
  /// Cached on first read as reciprocal extents, for example extents (2,4) give (0.5,0.25).
  /// </summary>
  Vector2 m_TargetEasingScale;
  Vector2 TargetEasingScale {
    get{
      if( m_TargetEasingScale == Vector2.zero) {
        m_TargetEasingScale = new Vector2(1f/m_Extents.x, 1f/m_Extents.y);
      }
      return m_TargetEasingScale;
    }
  }

  // Handlers -

  void OnEnable() {
    foreach( DetachOnPluck pluck in Plucks ) {
      SubscribeToPluck(pluck);
    }
    SubscribeToGrabbable(Grabbable);
    SubscribeToSnappingForce(SnappingForce);
  }

  void OnDisable() {
    foreach( DetachOnPluck pluck in Plucks ) {
      UnsubscribeFromPluck(pluck);
    }
    UnsubscribeFromGrabbable(Grabbable);
    UnsubscribeFromSnappingForce(SnappingForce);
  }

  void OnGrab(Grabbable grabbable, PelneTra.Touch touch) {
    // Set target to cloud position when interaction begins
    Target.LocalPosition = Cloud.LocalPosition;
    AddActiveGrabbable(grabbable);
  }

  void OnRelease(Grabbable grabbable, PelneTra.Touch touch) {
    RemoveInactiveGrabbable(grabbable);
  }

  void OnDetach(Socket socket, ISocketable piece) {
    // Detach grabbable when plucked from cloud
    RemoveInactiveGrabbable(GrabbableUtil.GetGrabbable(piece));
  }

  void OnForceAt(Vector2 force, Vector2 point) {
    // Heavier clouds react less: a force of (4,0) with mass 2 adds (2,0) to the target's velocity.
    Target.Velocity += force / m_Mass;
  }

  // Methods -

  void SubscribeToGrabbable(Grabbable grabbable) {
    UnsubscribeFromGrabbable(grabbable);

    if( grabbable ) {
      grabbable.OnGrab += OnGrab;
      grabbable.OnRelease += OnRelease;
    }
  }

  void UnsubscribeFromGrabbable(Grabbable grabbable) {
    if( grabbable ) {
      grabbable.OnGrab -= OnGrab;
      grabbable.OnRelease -= OnRelease;
    }
  }

  void SubscribeToPluck(DetachOnPluck pluck) {
    UnsubscribeFromPluck(pluck);

    if( pluck ) {
      pluck.OnGrab += OnGrab;
      pluck.OnRelease += OnRelease;
      pluck.OnDetach += OnDetach;
    }
  }

  void UnsubscribeFromPluck(DetachOnPluck pluck) {
    if( pluck ) {
      pluck.OnGrab -= OnGrab;
      pluck.OnRelease -= OnRelease;
      pluck.OnDetach -= OnDetach;
    }
  }

  void SubscribeToSnappingForce(SnappingForce force) {
    UnsubscribeFromSnappingForce(force);

    if( force ) {
      force.OnForceAt += OnForceAt;
    }
  }

  void UnsubscribeFromSnappingForce(SnappingForce force) {
    if( force ) {
      force.OnForceAt -= OnForceAt;
    }
  }

  void AddActiveGrabbable(Grabbable grabbable) {
    // Storing the touch-to-target offset at grab time makes dragging follow the touch's movement
    // instead of snapping the target under it; a repeat grab overwrites the offset.
    Vector2 offset = grabbable.TouchPosition - Target.Position;

    if( !ActiveGrabbables.ContainsKey(grabbable) ) {
      ActiveGrabbables.Add(grabbable, offset);
    }

    ActiveGrabbables[grabbable] = offset;
  }

  void RemoveInactiveGrabbable(Grabbable grabbable) {
    ActiveGrabbables.Remove(grabbable);
  }
  void ApplyGravity() {
    // Target falls according to gravity force and snapping pieces masses
    foreach( Socket socket in SnappingForce.Sockets ) {
      // Each socket adds its own pull: gravity 0.5, nested mass 1 and mass 10 add 0.05 downward
      // per socket per step.
      Target.LocalVelocity += Vector2.down * m_Gravity * socket.NestedChildMass / m_Mass; // scaled down
    }
  }

  void ApplyLift() {
    // Lift grows with the distance below the top extent: extents.y 4, target y 1, lift 0.5 and
    // mass 10 give 0.15 upward; above the top it pulls down.
    float distanceY = m_Extents.y - Target.LocalPosition.y;
    Target.LocalVelocity += Vector2.up * m_Lift * distanceY / m_Mass; // scaled down
  }

  void DragTarget() {
    if( IsGrabbed ) {
      Vector2 averagePosition = Target.LocalPosition;
      foreach( Grabbable grabbable in ActiveGrabbables.Keys ) {
        // Each touch adds its share of how far it moved from its grab offset, so the moves are
        // averaged.
        averagePosition += (grabbable.TouchPosition - Target.Position - ActiveGrabbables[grabbable]) / ActiveGrabbables.Count; // average difference
      }
      // The velocity is replaced, not added to, so gravity and lift are dropped while grabbed;
      // after friction the target covers (1 - friction) of the step to the clamped average.
      Target.LocalVelocity = ClampedTargetPosition(averagePosition) - Target.LocalPosition;
    }
  }

  void ClampTarget() {
    Vector2 targetPosition = Target.LocalPosition;
    Vector2 clampedPosition = ClampedTargetPosition(targetPosition);

    // Signed overshoot past the box on each axis: x 5 with extents.x 3 gives (2,0), and a point
    // inside gives zero.
    Vector2 clampedLeftRight = Mathf.Sign(targetPosition.x) * Mathf.Max(0, Mathf.Abs(targetPosition.x) - Mathf.Abs(clampedPosition.x)) * Vector2.right;
    Vector2 clampedUpDown = Mathf.Sign(targetPosition.y) * Mathf.Max(0, Mathf.Abs(targetPosition.y) - Mathf.Abs(clampedPosition.y)) * Vector2.up;

    Vector2 velocity = Target.LocalVelocity;

    if( clampedLeftRight.sqrMagnitude > 0f ) {
      if( Vector2.Dot(velocity, clampedLeftRight) > 0 ) {
        // Reverse -> mirror X -> vertical only
        Target.LocalVelocity = Vector2.Scale(velocity, Vector2.up);
      }
      // Find back the clamp extents
      Target.LocalPosition -= clampedLeftRight;
    }

    if( clampedUpDown.sqrMagnitude > 0f ) {
      // The outward test uses the velocity read before the x correction, but the scaling acts on
      // the possibly already corrected one, so a corner hit clears both components.
      if( Vector2.Dot(velocity, clampedUpDown) > 0 ) {
        // Reverse -> mirror Y -> horizontal only
        Target.LocalVelocity = Vector2.Scale(Target.LocalVelocity, Vector2.right);
      }
      // Find back the clamp extents
      Target.LocalPosition -= clampedUpDown;
    }
  }

  Vector2 ClampedTargetPosition(Vector2 point) {
    // Mathf.Sign returns 1 for zero, but Min keeps a zero coordinate at zero.
    point.x = Mathf.Sign(point.x) * Mathf.Min(Mathf.Abs(point.x), m_Extents.x);
    point.y = Mathf.Sign(point.y) * Mathf.Min(Mathf.Abs(point.y), m_Extents.y);
    return point;
  }

  void MoveTarget() {
    Target.ApplyVelocity();
  }

  void MoveCloud() {
    // Move cloud towards its target
    Vector2 targetOffset = Target.LocalPosition - Cloud.LocalPosition;
    // Proportional easing: response 0.25 and a gap of 4 give a velocity of 1; response 0 leaves
    // the cloud still.
    Cloud.LocalVelocity = m_Response * targetOffset;
    Cloud.ApplyVelocity();
  }

  void ApplyFriction() {
    // Apply friction
    Target.LocalVelocity *= 1f - Mathf.Clamp01(m_Friction);
  }
}
}
