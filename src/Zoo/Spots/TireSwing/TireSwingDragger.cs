/*
 * Lets touches swing the tire by dragging it around its pivot. Grab and release events come from
 * the child Grabbable and from the DetachOnPluck under the socket, and a detach counts as a
 * release. All of them feed one set of active grabbables. While that set holds anything,
 * UpdateDragger turns the combined drag into a clamped target angle and steers the rope's angular
 * velocity toward it. When the last hold ends, the rope model's energy limit is applied.
 */
using System.Collections.Generic;
using DravoVik.Core;
using DravoVik.Sockets;
using Touch = PelneTra.Touch;
using UnityEngine;

namespace Zoo.Spots.TireSwing {
  public class TireSwingDragger : MonoBehaviour {
    [SerializeField] private Socket m_Socket;
    [SerializeField] private Rotatable m_Target;
    /// <summary>
    /// Fraction of the angle gap, in radians, that becomes the rope's angular velocity each update.
    /// At 0 the drag never moves the rope, and higher values chase the target faster.
    /// </summary>
    [Range(0f, 1f)]
    [SerializeField] private float m_Response;

    /// <summary>
    /// A set, so a repeated grab from the same grabbable is counted once. IsGrabbed is true while
    /// it holds anything.
    /// </summary>
    private HashSet<Grabbable> m_ActiveGrabbables;
    private Grabbable m_Grabbable;
    private DetachOnPluck m_Pluck;
    private TireSwingRopeModel m_RopeModel;

    public void UpdateDragger() {
      DragAngular();
    }

    public bool IsGrabbed { get { return ActiveGrabbables.Count > 0; } }
    public Grabbable Grabbable {
      get {
        m_Grabbable = m_Grabbable ?? GetComponentInChildren<Grabbable>();
        return m_Grabbable;
      }
    }

    private HashSet<Grabbable> ActiveGrabbables {
      get {
        m_ActiveGrabbables = m_ActiveGrabbables ?? new HashSet<Grabbable>();
        return m_ActiveGrabbables;
      }
    }
    private DetachOnPluck Pluck {
      get {
        m_Pluck = m_Pluck ?? m_Socket.GetComponentInChildren<DetachOnPluck>();
        return m_Pluck;
      }
    }
    private TireSwingRopeModel RopeModel {
      get {
        m_RopeModel = m_RopeModel ?? GetComponentInChildren<TireSwingRopeModel>();
        return m_RopeModel;
      }
    }
    private Rotatable Rope { get { return RopeModel.Rotatable; } }
    private Rotatable Target { get { return m_Target; } }

    /// <summary>
    /// Every Collider2D in this object's children is switched off on each enable, before the
    /// handlers are attached.
    /// </summary>
    private void OnEnable() {
      DisableColliders();
      SubscribeToGrabbable(Grabbable);
      SubscribeToPluck(Pluck);
    }

    private void OnDisable() {
      UnsubscribeFromGrabbable(Grabbable);
      UnsubscribeFromPluck(Pluck);
    }

    /// <summary>
    /// IsForcedTaut mirrors IsGrabbed, so the rope view draws the rope straight while at least one
    /// hold remains.
    /// </summary>
    private void OnGrab(Grabbable grabbable, Touch touch) {
      ActiveGrabbables.Add(grabbable);
      RopeModel.IsForcedTaut = IsGrabbed;
    }

    /// <summary>
    /// Removing an item that was never added changes nothing. The energy cap runs only once no
    /// holds are left.
    /// </summary>
    private void OnRelease(Grabbable grabbable, Touch touch) {
      ActiveGrabbables.Remove(grabbable);
      RopeModel.IsForcedTaut = IsGrabbed;
      ApplyEnergyLimit();
    }

    /// <summary>
    /// Removes the detached piece's grabbable through the same release path, passing no touch.
    /// </summary>
    private void OnDetach(Socket socket, ISocketable piece) {
      OnRelease(piece.GetGrabbable(), null);
    }

    /// <summary>
    /// Unsubscribing first means a repeated enable does not attach the handlers twice. The null
    /// check skips a missing component.
    /// </summary>
    private void SubscribeToGrabbable(Grabbable grabbable) {
      UnsubscribeFromGrabbable(grabbable);
      if (grabbable) {
        grabbable.OnGrab += OnGrab;
        grabbable.OnRelease += OnRelease;
      }
    }

    private void UnsubscribeFromGrabbable(Grabbable grabbable) {
      if (grabbable) {
        grabbable.OnGrab -= OnGrab;
        grabbable.OnRelease -= OnRelease;
      }
    }

    private void SubscribeToPluck(DetachOnPluck pluck) {
      UnsubscribeFromPluck(pluck);
      if (pluck) {
        pluck.OnGrab += OnGrab;
        pluck.OnRelease += OnRelease;
        pluck.OnDetach += OnDetach;
      }
    }

    private void UnsubscribeFromPluck(DetachOnPluck pluck) {
      if (pluck) {
        pluck.OnGrab -= OnGrab;
        pluck.OnRelease -= OnRelease;
        pluck.OnDetach -= OnDetach;
      }
    }

    private void ApplyEnergyLimit() {
      if (!IsGrabbed) {
        RopeModel.ApplyEnergyLimit();
      }
    }

    /// <summary>
    /// Starts from the rope's current angle and adds, for each held item, the signed angle from
    /// pivot-to-grab-point to pivot-to-touch, so several holds sum their twists. Example: the rope
    /// is at 10°, one touch turns 30° and the limit is 35°, so the target is 35°. With m_Response
    /// 0.5, the rope gets 0.5 × (25° ≈ 0.436 rad) ≈ 0.218 of angular velocity.
    /// </summary>
    private void DragAngular() {
      if (IsGrabbed) {
        float degrees = Rope.Degrees;
        foreach (Grabbable grabbable in ActiveGrabbables) {
          // The grab point is the grabbable's position plus its grab offset, measured from the
          // target's position.
          Vector2 initialVector = grabbable.Position + grabbable.GrabOffset - Target.Position;
          Vector2 finalVector = grabbable.TouchPosition - Target.Position;
          degrees += CalterelUtils.MathUtil.SignedAngle(initialVector, finalVector);
        }
        Target.Degrees = ClampedAngle(degrees);
        Rope.AngularVelocity = m_Response * (Target.Radians - Rope.Radians);
      }
    }

    /// <summary>
    /// Caps the magnitude at AngleLimit and keeps the sign: −50 with a limit of 35 gives −35, while
    /// 20 stays 20.
    /// </summary>
    private float ClampedAngle(float angle) {
      return Mathf.Sign(angle) * Mathf.Min(Mathf.Abs(angle), RopeModel.AngleLimit);
    }

    private void DisableColliders() {
      foreach (Collider2D collider in GetComponentsInChildren<Collider2D>()) {
        collider.enabled = false;
      }
    }
  }
}
