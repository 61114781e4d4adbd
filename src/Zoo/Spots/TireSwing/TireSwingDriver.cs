/*
 * Runs one tire swing as a spot driver: enabling registers it with the SpotManager and hooks the
 * socket's SnappingForce and attach events. Each UpdateDriver runs the dragger, then the rope
 * model, then the rope view, so the view shows where the model ended up after the dragger set its
 * velocity. Snapping forces push the rope model. Pieces attaching or detaching under the socket
 * change the rope's mass, which the view reads to decide how slack the rope looks.
 */
using DravoVik.Core;
using DravoVik.Rigs;
using DravoVik.Sockets;
using DravoVik.Spots;
using UnityEngine;

namespace Zoo.Spots.TireSwing {

  [RequireComponent(typeof(TireSwingDragger))]
  public class TireSwingDriver : MonoBehaviour, ISpotDriver {

    [SerializeField] private Socket m_Socket;
    private TireSwingDragger m_Dragger;
    private TireSwingRopeModel m_RopeModel;
    private TireSwingRopeView m_RopeView;
    private SnappingForce m_SnappingForce;

    public void UpdateDriver() {
      Dragger.UpdateDragger();
      RopeModel.UpdateModel();
      RopeView.UpdateView(RopeModel);
    }
    public int DriverPriority { get { return 0; } }

    private TireSwingDragger Dragger {
      get {
        m_Dragger = m_Dragger ?? GetComponent<TireSwingDragger>();
        return m_Dragger;
      }
    }

    private TireSwingRopeModel RopeModel {
      get {
        m_RopeModel = m_RopeModel ?? GetComponentInChildren<TireSwingRopeModel>();
        return m_RopeModel;
      }
    }

    private TireSwingRopeView RopeView {
      get {
        m_RopeView = m_RopeView ?? GetComponentInChildren<TireSwingRopeView>();
        return m_RopeView;
      }
    }

    private SnappingForce SnappingForce {
      get {
        // Looked up on the socket's own object, not among this object's children.
        m_SnappingForce = m_SnappingForce ?? Socket.GetComponent<SnappingForce>();
        return m_SnappingForce;
      }
    }

    private Socket Socket { get { return m_Socket; } }

    private void OnEnable() {
      SpotManager.Instance.AddDriver(this);
      SubscribeToSnappingForce(SnappingForce);
      SubscribeToSocket(Socket);
    }

    private void OnDisable() {
      SpotManager.Instance.RemoveDriver(this);
      UnsubscribeFromSnappingForce(SnappingForce);
      UnsubscribeFromSocket(Socket);
    }

    /// <summary>
    /// Only the force is passed on; the application point is ignored.
    /// </summary>
    private void OnForceAt(Vector2 force, Vector2 point) {
      RopeModel.ApplyForce(force);
    }

    /// <summary>
    /// Attach adds and detach subtracts the socket's NestedChildMass as read when each event is
    /// raised, so the rope's mass tracks what hangs from the socket.
    /// </summary>
    private void OnAttach(Socket socket, ISocketable piece) {
      UpdateRopeMass(socket.NestedChildMass);
    }

    private void OnDetach(Socket socket, ISocketable piece) {
      UpdateRopeMass(-socket.NestedChildMass);
    }

    private void UpdateRopeMass(float delta) {
      RopeModel.Rotatable.Mass += delta;
    }

    private void SubscribeToSnappingForce(SnappingForce snappingForce) {
      UnsubscribeFromSnappingForce(snappingForce);
      if (snappingForce) {
        snappingForce.OnForceAt += OnForceAt;
      }
    }

    private void UnsubscribeFromSnappingForce(SnappingForce snappingForce) {
      if (snappingForce) {
        snappingForce.OnForceAt -= OnForceAt;
      }
    }

    /// <summary>
    /// Removing the handlers first keeps repeated enables from stacking duplicates.
    /// </summary>
    private void SubscribeToSocket(Socket socket) {
      UnsubscribeFromSocket(socket);
      if (socket) {
        socket.OnDidAttachInChildren += OnAttach;
        socket.OnWillDetachInChildren += OnDetach;
      }
    }

    private void UnsubscribeFromSocket(Socket socket) {
      if (socket) {
        socket.OnDidAttachInChildren -= OnAttach;
        socket.OnWillDetachInChildren -= OnDetach;
      }
    }
  }
}
