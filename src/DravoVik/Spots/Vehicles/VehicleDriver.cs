/*
 * Runs a vehicle's per-frame update for SpotManager. The dragger turns the touch into velocity,
 * the mover applies friction and moves the body and wheels, the suspension takes the weight of
 * whatever sits in each socket, and each pipe advances with the mover's velocity. Pushes from the
 * SnappingForce in the children go to both the mover and the suspension.
 */
using UnityEngine;
using DravoVik.Sockets;

namespace DravoVik.Spots.Vehicles
{
  [RequireComponent(typeof(VehicleDragger))]
  [RequireComponent(typeof(VehicleMover))]
  public class VehicleDriver : MonoBehaviour, ISpotDriver
  {
    #region Privates
    private VehicleDragger m_Dragger;
    private VehicleMover m_Mover;
    private VehicleSuspension m_Suspension;
    private SnappingForce m_SnappingForce;
    private VehiclePipeDriver[] m_Pipes;
    #endregion

    #region ISpotDriver
    /// <summary>
    /// The dragger runs before the mover so a drag velocity set this frame is moved through in the
    /// same frame. The pipes read the velocity after friction.
    /// </summary>
    public void UpdateDriver()
    {
      Dragger.UpdateDragger();
      Mover.UpdateMover();
      UpdateSuspension();
      foreach (VehiclePipeDriver pipe in Pipes)
      {
        pipe.UpdatePipe(Mover.Velocity);
      }
    }
    public int DriverPriority { get { return 0; } }
    #endregion

    #region Unity
    private void OnEnable()
    {
      SpotManager.Instance.AddDriver(this);
      SubscribeToSnappingForce(SnappingForce);
    }
    private void OnDisable()
    {
      SpotManager.Instance.RemoveDriver(this);
      UnsubscribeFromSnappingForce(SnappingForce);
    }
    /// <summary>
    /// The mover divides the force by its mass and bounds it, while the suspension receives the
    /// unscaled force.
    /// </summary>
    private void OnForceAt(Vector2 force, Vector2 point)
    {
      Mover.ApplyForce(force);
      Suspension.ApplyForce(force);
    }
    private void SubscribeToSnappingForce(SnappingForce force)
    {
      UnsubscribeFromSnappingForce(force);
      if (force)
      {
        force.OnForceAt += OnForceAt;
      }
    }
    private void UnsubscribeFromSnappingForce(SnappingForce force)
    {
      if (force)
      {
        force.OnForceAt -= OnForceAt;
      }
    }
    #endregion

    #region Updaters
    /// <summary>
    /// Each socket adds its nested children's mass times the suspension's gravity as a force before
    /// the suspension steps.
    /// </summary>
    private void UpdateSuspension()
    {
      foreach (Socket socket in SnappingForce.Sockets)
      {
        Suspension.ApplyForce(socket.NestedChildMass * Suspension.Gravity);
      }
      Suspension.UpdateSuspension();
    }
    #endregion

    #region Privatey Bits
    private VehicleDragger Dragger
    {
      get
      {
        m_Dragger =
          m_Dragger ??
          GetComponent<VehicleDragger>();
        return m_Dragger;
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
    /// <summary>
    /// Searched in the children, unlike the dragger and mover, which sit on this object.
    /// </summary>
    private SnappingForce SnappingForce
    {
      get
      {
        m_SnappingForce =
          m_SnappingForce ??
          GetComponentInChildren<SnappingForce>();
        return m_SnappingForce;
      }
    }
    private VehiclePipeDriver[] Pipes
    {
      get
      {
        m_Pipes =
          m_Pipes ??
          GetComponentsInChildren<VehiclePipeDriver>();
        return m_Pipes;
      }
    }
    #endregion
  }
}
