/*
 * Keeps this object pinned to a point on a bending dock. When enabled, it records its position in
 * the dock's unbent local space, along with its current rotation and scale, and subscribes to the
 * dock's update event. On each update it moves to where that stored point now lies. It also turns
 * and scales partly with the dock, weighted by the two tracking sliders from 0 to 1. Position is
 * not set directly: the Moveable gets a velocity equal to the gap and its ApplyVelocity is called.
 */
using System;
using UnityEngine;
using DravoVik.Core;

namespace DravoVik.Effects.Bendy
{
  [RequireComponent(typeof(Moveable))]
  public class BendyAnchor : MonoBehaviour
  {
    [SerializeField] BendyDock m_Dock;
    [Range(0, 1)]
    [SerializeField] float m_RotationTracking;
    [Range(0, 1)]
    [SerializeField] float m_ScaleTracking;
    
    Moveable m_Moveable;


    public event Action<BendyAnchor> OnDidApplyAnchor;


    /// <summary>
    /// OnDidApplyAnchor fires even when no dock is assigned, so listeners hear about every call,
    /// not only those that moved the object.
    /// </summary>
    public void ApplyAnchor()
    {
      if (Dock)
      {
        ApplyAnchorPosition();
        ApplyAnchorRotation();
        ApplyAnchorScale();
      }

      if (OnDidApplyAnchor != null)
        OnDidApplyAnchor(this);
    }

    /// <summary>
    /// Stores the anchor in the dock's local space with the bend removed, plus the current rotation
    /// and scale as bases. ApplyAnchor works relative to these, so this must run first; OnEnable
    /// does that.
    /// </summary>
    public void RefreshAnchorPoint()
    {
      if (Dock)
      {
        AnchorPoint = Dock.InverseTransformPoint(Moveable.Position);
        AnchorRotation = Rotation;
        AnchorScale = Scale;
      }
    }


    public Vector2 AnchorPoint { get; set; }
    public Quaternion AnchorRotation { get; set; }
    public Vector3 AnchorScale { get; set; }
    public BendyDock Dock
    {
      get { return m_Dock; }
    }
    public Moveable Moveable
    {
      get
      {
        // Looked up once on first use and cached, so Moveable works even before Awake or OnEnable.
        m_Moveable = m_Moveable ?? GetComponent<Moveable>();
        return m_Moveable;
      }
    }
    Vector2 Position
    {
      get { return Moveable.Position; }
    }
    Quaternion Rotation
    {
      get { return Moveable.Transform.rotation; }
      set { Moveable.Transform.rotation = value; }
    }
    Vector3 Scale
    {
      get { return Moveable.Transform.localScale; }
      set { Moveable.Transform.localScale = value; }
    }


    void OnEnable()
    {
      RefreshAnchorPoint();
      SubscribeToDock(Dock);
    }

    void OnDisable()
    {
      UnsubscribeFromDock(Dock);
    }

    void OnDockUpdate(BendyDock dock)
    {
      ApplyAnchor();
    }

    void SubscribeToDock(BendyDock dock)
    {
      // Removing the handler first means repeated subscribes leave it attached once.
      UnsubscribeFromDock(dock);

      if (dock)
        dock.OnDidUpdate += OnDockUpdate;
    }

    void UnsubscribeFromDock(BendyDock dock)
    {
      if (dock)
        dock.OnDidUpdate -= OnDockUpdate;
    }

    void ApplyAnchorPosition()
    {
      // Velocity is the full gap to the bent anchor position. For example, target (3,2) and
      // current (1,2) give velocity (2,0).
      Moveable.Velocity = Dock.TransformPoint(AnchorPoint) - Moveable.Position;
      Moveable.ApplyVelocity();
    }

    void ApplyAnchorRotation()
    {
      if (m_RotationTracking > 0f)
      {
        var deltaRotation = CalculateDockRotationAt(AnchorPoint);
        // Lerping from identity scales the dock's local turn. With tracking 0.5 and a dock turn of
        // 30 degrees, the object turns about 15 degrees from AnchorRotation.
        var turnedRotation = Quaternion.Lerp(Quaternion.identity, deltaRotation, m_RotationTracking);
        Rotation = AnchorRotation * turnedRotation;
      }
    }

    void ApplyAnchorScale()
    {
      if (m_ScaleTracking > 0f)
      {
        // Blends between the stored scale and the dock's own local scale. With an anchor scale of
        // 1, a dock scale of 2 and tracking 0.25, the result is 1.25 on each axis.
        Scale = Vector3.Lerp(AnchorScale, Dock.Transform.localScale, m_ScaleTracking);
      }
    }

    Quaternion CalculateDockRotationAt(Vector2 localPoint)
    {
      // Estimates the local turn by mapping the point and a point 0.01 further out along its
      // radius, then rotating the point's direction onto the mapped difference. At the dock
      // origin, normalized is zero, so a and b are the same point.
      const float delta = 0.01f;

      var a = Dock.TransformPoint(localPoint);
      var b = Dock.TransformPoint(localPoint + delta * localPoint.normalized);
      return Quaternion.FromToRotation(localPoint, b - a);
    }
  }
}
