/*
 * Keeps a Moveable pinned horizontally to a point fixed in a dock's space, letting it fall onto
 * that point from above but never below it. The point is captured from the Moveable's position on
 * enable. After each dock update, gravity is added, the result is clamped, and OnDidApplyAnchor
 * fires when the Moveable rests on the point.
 */
using UnityEngine;
using DravoVik.Rigs;
using DravoVik.Core;
using DravoVik.Utils.PropertyAttributes;

namespace DravoVik.Spots.Vehicles
{
  [RequireComponent(typeof(Moveable))]
  public class VehiclePipeSocketAnchor : MonoBehaviour
  {
    #region Editor Spectacle
    /// <summary>
    /// Dock casts this to IDock and is null if the cast fails. In that case nothing is subscribed
    /// and no anchor point is captured.
    /// </summary>
    [Implements(typeof(MonoBehaviour), typeof(IDock))]
    [SerializeField]
    private MonoBehaviour m_Dock;

    /// <summary>
    /// Added downward to the velocity on each dock update, and also the tolerance for counting the
    /// Moveable as anchored.
    /// </summary>
    [Range(0f, 1f)]
    [SerializeField]
    private float m_Gravity;
    #endregion

    #region Privates
    private Moveable m_Moveable;
    #endregion

    #region Events
    public event System.Action<VehiclePipeSocketAnchor> OnDidApplyAnchor;
    #endregion

    #region Unity
    private void OnEnable()
    {
      RefreshAnchorPoint();
      SubscribeToDock(Dock);
    }
    private void OnDisable()
    {
      UnsubscribeFromDock(Dock);
    }
    private void OnDockUpdate(IDock dock)
    {
      ApplyAnchor();
    }
    private void SubscribeToDock(IDock dock)
    {
      UnsubscribeFromDock(dock);
      if (dock != null)
      {
        dock.OnDidUpdate += OnDockUpdate;
      }
    }
    private void UnsubscribeFromDock(IDock dock)
    {
      if (dock != null)
      {
        dock.OnDidUpdate -= OnDockUpdate;
      }
    }
    #endregion

    #region Update
    /// <summary>
    /// Stored in the dock's local space so the anchor follows the dock as it moves.
    /// </summary>
    private void RefreshAnchorPoint()
    {
      if (Dock != null)
      {
        AnchorPoint =
          Dock.Transform.InverseTransformPoint(Moveable.Position);
      }
    }
    /// <summary>
    /// Runs only from the dock's update event, so Dock is set here. Example: anchor y 0, the
    /// Moveable at y 0.5 with no velocity, and gravity 0.1 give target y 0.4, which is 0.4 away, so
    /// no event. At y 0.05, the predicted -0.05 clamps to 0 and the event fires.
    /// </summary>
    private void ApplyAnchor()
    {
      Vector2 velocity = Moveable.Velocity + Gravity;
      Vector2 targetPosition = Moveable.Position + velocity;
      Vector2 anchorPoint =
        Dock.Transform.TransformPoint(AnchorPoint);

      float targetX = anchorPoint.x;
      float targetY = Mathf.Max(anchorPoint.y, targetPosition.y);
      Vector2 target = new Vector2(targetX, targetY);

      bool didAnchor = Mathf.Abs(targetY - anchorPoint.y) <= m_Gravity;
      // The velocity becomes the whole step to the target, so the next update carries on from the
      // motion just taken.
      Moveable.Velocity = target - Moveable.Position;
      Moveable.ApplyVelocity();

      if (didAnchor && OnDidApplyAnchor != null)
      {
        OnDidApplyAnchor(this);
      }
    }
    #endregion

    #region Privatey Bits
    public Moveable Moveable
    {
      get
      {
        m_Moveable =
          m_Moveable ??
          GetComponent<Moveable>();
        return m_Moveable;
      }
    }
    private Vector2 AnchorPoint { get; set; }
    private IDock Dock
    {
      get
      {
        return m_Dock as IDock;
      }
    }
    private Vector2 Gravity
    {
      get
      {
        return m_Gravity * Vector2.down;
      }
    }
    #endregion
  }
}
