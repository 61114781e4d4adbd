/*
 * Lets the player drag a vehicle by touch, through the vehicle's own Grabbable and the
 * DetachOnPluck parts in its children. Each grab records the touch's offset from the VehicleMover.
 * UpdateDragger, called by VehicleDriver, then sets the mover's velocity so the vehicle follows
 * the touch while keeping that offset, and passes the same vector to the suspension as a force. A
 * new grab releases every other tracked grabbable. Pan targets are registered with the parent
 * PanTargetTracker while the vehicle's own Grabbable is held.
 */
using UnityEngine;
using System.Collections.Generic;
using DravoVik.Core;
using DravoVik.Panning;
using DravoVik.Sockets;
using PelneTra;

namespace DravoVik.Spots.Vehicles
{
  [RequireComponent(typeof(Grabbable))]
  [RequireComponent(typeof(VehicleMover))]
  public class VehicleDragger : MonoBehaviour
  {
    #region Editor Spectacle
    /// <summary>
    /// Fraction of the remaining gap to the touch that becomes velocity on each update.
    /// </summary>
    [Range(0f, 1f)]
    [SerializeField]
    private float m_Response;

    /* BEGIN REQUIRED GFX */
    [SerializeField]
    private Moveable[] m_PanTargets;
    /* END REQUIRED GFX */
    #endregion

    #region Privates
    private Dictionary<Grabbable, Vector2> m_ActiveGrabbables;
    private Grabbable m_Grabbable;
    private DetachOnPluck[] m_Plucks;
    private VehicleMover m_Mover;
    private VehicleSuspension m_Suspension;
    private PanTargetTracker m_PanTargetTracker;
    #endregion

    #region Public API
    /// <summary>
    /// With the touch grabbed at (5, 0) and the mover at (3, 0), the offset is (2, 0). If the touch
    /// moves to (7, 0), diff is (2, 0), and response 0.5 gives velocity (1, 0), which the mover
    /// then bounds.
    /// </summary>
    public void UpdateDragger()
    {
      foreach (Grabbable key in ActiveGrabbables.Keys)
      {
        Vector2 diff =
          key.TouchPosition - ActiveGrabbables[key] - Mover.Position;

        Vector2 velocity = m_Response * diff;
        Mover.Velocity = velocity;
        Suspension.ApplyForce(velocity);
      }
    }
    #endregion

    #region Unity
    /// <summary>
    /// Every Collider2D in the children is switched off each time this component is enabled.
    /// </summary>
    private void OnEnable()
    {
      DisableColliders();
      SubscribeToGrabbable(Grabbable);
      foreach (DetachOnPluck pluck in Plucks)
      {
        SubscribeToPluck(pluck);
      }
    }
    private void OnDisable()
    {
      UnsubscribeFromGrabbable(Grabbable);
      foreach (DetachOnPluck pluck in Plucks)
      {
        UnsubscribeFromPluck(pluck);
      }
    }
    /// <summary>
    /// The keys are copied first so that entries can leave the dictionary during the loop, as
    /// OnRelease removes them.
    /// </summary>
    private void OnGrab(Grabbable grabbable, Touch touch)
    {
      List<Grabbable> activeGrabbables =
        new List<Grabbable>(ActiveGrabbables.Keys);
      foreach (Grabbable g in activeGrabbables)
      {
        if (g != grabbable)
        {
          g.Release(g.Touch);
        }
      }
      AddActiveGrabbable(grabbable);
      AddPanTargets();
    }
    /// <summary>
    /// Pan targets are kept while the vehicle's own Grabbable is still held, even when a pluck is
    /// released.
    /// </summary>
    private void OnRelease(Grabbable grabbable, Touch touch)
    {
      ActiveGrabbables.Remove(grabbable);
      RemovePanTargets();
    }
    /// <summary>
    /// Raised before a plucked piece leaves its socket. That piece's grabbable stops dragging, and
    /// no touch is passed.
    /// </summary>
    private void OnDetach(Socket socket, ISocketable piece)
    {
      OnRelease(GrabbableUtil.GetGrabbable(piece), null);
    }
    private void SubscribeToGrabbable(Grabbable grabbable)
    {
      UnsubscribeFromGrabbable(grabbable);
      if (grabbable)
      {
        grabbable.OnGrab += OnGrab;
        grabbable.OnRelease += OnRelease;
      }
    }
    private void UnsubscribeFromGrabbable(Grabbable grabbable)
    {
      if (grabbable)
      {
        grabbable.OnGrab -= OnGrab;
        grabbable.OnRelease -= OnRelease;
      }
    }
    private void SubscribeToPluck(DetachOnPluck pluck)
    {
      UnsubscribeFromPluck(pluck);
      if (pluck)
      {
        pluck.OnGrab += OnGrab;
        pluck.OnRelease += OnRelease;
        pluck.Socket.OnWillDetach += OnDetach;
      }
    }
    private void UnsubscribeFromPluck(DetachOnPluck pluck)
    {
      if (pluck)
      {
        pluck.OnGrab -= OnGrab;
        pluck.OnRelease -= OnRelease;
        pluck.Socket.OnWillDetach -= OnDetach;
      }
    }
    #endregion

    #region Helpers
    /// <summary>
    /// Offset from the mover to the touch; grabbing the same grabbable again overwrites it.
    /// </summary>
    private void AddActiveGrabbable(Grabbable grabbable)
    {
      Vector2 pos = grabbable.TouchPosition - Mover.Position;
      if (!ActiveGrabbables.ContainsKey(grabbable))
      {
        ActiveGrabbables.Add(grabbable, pos);
      }
      ActiveGrabbables[grabbable] = pos;
    }
    /// <summary>
    /// Only the vehicle's own Grabbable adds pan targets; a grab through a pluck adds none while it
    /// is not held.
    /// </summary>
    private void AddPanTargets()
    {
      if (Grabbable.IsGrabbed)
      {
        foreach (Moveable target in PanTargets)
        {
          PanTargetTracker.Add(target);
        }
      }
    }
    private void RemovePanTargets()
    {
      if (!Grabbable.IsGrabbed)
      {
        foreach (Moveable target in PanTargets)
        {
          PanTargetTracker.Remove(target);
        }
      }
    }
    private void DisableColliders()
    {
      Collider2D[] colliders = GetComponentsInChildren<Collider2D>();
      foreach (Collider2D collider in colliders)
      {
        collider.enabled = false;
      }
    }
    #endregion

    #region Privatey Bits
    private Dictionary<Grabbable, Vector2> ActiveGrabbables
    {
      get
      {
        m_ActiveGrabbables =
          m_ActiveGrabbables ??
          new Dictionary<Grabbable, Vector2>();
        return m_ActiveGrabbables;
      }
    }
    private Grabbable Grabbable
    {
      get
      {
        m_Grabbable =
          m_Grabbable ??
          GetComponent<Grabbable>();
        return m_Grabbable;
      }
    }
    private VehicleMover Mover
    {
      get
      {
        m_Mover =
          m_Mover ??
          GetComponent<VehicleMover>();
        return m_Mover;
      }
    }
    /// <summary>
    /// Found once and cached, so DetachOnPluck parts added to the children later are not
    /// subscribed.
    /// </summary>
    private DetachOnPluck[] Plucks
    {
      get
      {
        m_Plucks =
          m_Plucks ??
          GetComponentsInChildren<DetachOnPluck>();
        return m_Plucks;
      }
    }
    private VehicleSuspension Suspension
    {
      get
      {
        m_Suspension =
          m_Suspension ??
          GetComponentInChildren<VehicleSuspension>();
        return m_Suspension;
      }
    }
    private Moveable[] PanTargets
    {
      get
      {
        return m_PanTargets;
      }
    }
    private PanTargetTracker PanTargetTracker
    {
      get
      {
        m_PanTargetTracker =
          m_PanTargetTracker ??
          GetComponentInParent<PanTargetTracker>();
        return m_PanTargetTracker;
      }
    }
    #endregion
  }
}
