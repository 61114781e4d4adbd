/*
 * Drives the vet scale each spot update. Every socket of the child SnappingForce adds its nested
 * mass times the scale's gravity as a downward push. The scale then steps once and the needle is
 * turned to match. Snapping forces raised between updates go straight to the scale, where they add
 * up until that step.
 */
using DravoVik.Core;
using DravoVik.Sockets;
using DravoVik.Spots;
using UnityEngine;

namespace Zoo.Spots.Vet {
  public class VetScaleDriver : MonoBehaviour, ISpotDriver {

    private VetScale m_Scale;
    private SnappingForce m_SnappingForce;
    private float m_Weight;
    [SerializeField] private Rotatable m_Needle;
    private float m_NeedleAngle;
    private float m_NeedleVelocity;

    public void UpdateDriver() {
      UpdateScale();
    }

    public int DriverPriority { get { return 0; } }

    private VetScale Scale {
      get {
        m_Scale = m_Scale ?? GetComponentInChildren<VetScale>();
        return m_Scale;
      }
    }

    private SnappingForce SnappingForce {
      get {
        m_SnappingForce = m_SnappingForce ?? GetComponentInChildren<SnappingForce>();
        return m_SnappingForce;
      }
    }

    private void OnEnable() {
      SpotManager.Instance.AddDriver(this);
      SubscribeToSnappingForce(SnappingForce);
    }

    private void OnDisable() {
      SpotManager.Instance.RemoveDriver(this);
      UnsubscribeFromSnappingForce(SnappingForce);
    }

    private void OnForceAt(Vector2 force, Vector2 point) {
      Scale.ApplyForce(force);
    }

    private void SubscribeToSnappingForce(SnappingForce force) {
      UnsubscribeFromSnappingForce(force);
      if (force) {
        force.OnForceAt += OnForceAt;
      }
    }

    private void UnsubscribeFromSnappingForce(SnappingForce force) {
      if (force) {
        force.OnForceAt -= OnForceAt;
      }
    }

    private void UpdateScale() {
      foreach (Socket socket in SnappingForce.Sockets) {
        Scale.ApplyForce(socket.NestedChildMass * Scale.Gravity);
      }
      Scale.UpdateScale();
      UpdateNeedle();
    }

    private void UpdateNeedle() {
      // The needle moves only over the lower half of Progress: 0.5 or less gives 0°, 0.75 gives
      // −90° and 1 gives −180°.
      float needleProgress = Mathf.Clamp01((Scale.Progress - 0.5f) * 2f);
      // Sets the world rotation about Z, not the local one.
      m_Needle.Transform.eulerAngles = Vector3.forward * needleProgress * -180f;
    }
  }
}
