/*
 * Draws the rope as a bent mesh that follows the model's angle. Each UpdateView copies the model's
 * scale and turns this Rotatable to the model angle plus a bend angle. It then sets the BendyMesh
 * bend from that angle and updates both docks. The bend eases between slack and straight by a
 * capped step per update, depending on how taut the model is.
 */
using DravoVik.Core;
using DravoVik.Effects.Bendy;
using DravoVik.Rigs;
using UnityEngine;

namespace Zoo.Spots.TireSwing {
  [RequireComponent(typeof(BendyDock))]
  [RequireComponent(typeof(BendyMesh))]
  [RequireComponent(typeof(Rotatable))]
  public class TireSwingRopeView : MonoBehaviour {

    [SerializeField] private MoveableDock m_MoveableDock;

    [Range(0f, 1f)]
    [SerializeField] private float m_SlackBendRatio;
    [Range(0f, 1f)]
    [SerializeField] private float m_MaxBendStep;
    [Range(0f, 100f)]
    [SerializeField] private float m_SlackMass;
    [Range(0f, 100f)]
    [SerializeField] private float m_TautMass;

    private BendyDock m_BendyDock;
    private BendyMesh m_BendyMesh;
    private Rotatable m_Rotatable;

    public void UpdateView(TireSwingRopeModel model) {
      float bendAngle = CalculateBendAngle(model);
      Rotatable.Transform.localScale = model.Rotatable.Transform.localScale;
      Rotatable.Degrees = model.Rotatable.Degrees + bendAngle;
      BendyMesh.BendAmount = bendAngle / Rotatable.Length;
      BendyDock.UpdateDock();
      MoveableDock.UpdateDock();
    }

    /// <summary>
    /// SmoothBendRatio starts at the full slack ratio, so the rope first appears fully bent.
    /// </summary>
    private void Start() {
      SmoothBendRatio = m_SlackBendRatio;
    }

    private BendyDock BendyDock {
      get {
        m_BendyDock = m_BendyDock ?? GetComponent<BendyDock>();
        return m_BendyDock;
      }
    }

    private BendyMesh BendyMesh {
      get {
        m_BendyMesh = m_BendyMesh ?? GetComponent<BendyMesh>();
        return m_BendyMesh;
      }
    }

    private Rotatable Rotatable {
      get {
        m_Rotatable = m_Rotatable ?? GetComponent<Rotatable>();
        return m_Rotatable;
      }
    }

    private MoveableDock MoveableDock { get { return m_MoveableDock; } }
    private float Mass { get; set; }
    private float SmoothBendRatio { get; set; }

    /// <summary>
    /// A forced-taut rope uses tension 1. The target ratio runs from the slack ratio down to 0, and
    /// SmoothBendRatio moves toward it by at most m_MaxBendStep. Example: slack 0.4 and tension 0.5
    /// give a target of 0.2. From 0.4 with step 0.05 the ratio becomes 0.35, so at 20° the bend is
    /// −7°, against the swing.
    /// </summary>
    private float CalculateBendAngle(TireSwingRopeModel model) {
      float tensionFactor = model.IsForcedTaut ? 1f : CalculateTensionFactor(model);
      float bendRatio = Mathf.Lerp(m_SlackBendRatio, 0f, tensionFactor);
      float bendRatioDifference = bendRatio - SmoothBendRatio;
      SmoothBendRatio += Mathf.Sign(bendRatioDifference) * Mathf.Min(Mathf.Abs(bendRatioDifference), m_MaxBendStep);
      return -SmoothBendRatio * model.Rotatable.Degrees;
    }

    /// <summary>
    /// Maps rope mass linearly from m_SlackMass (0) to m_TautMass (1), clamped. Mass 30 between 10
    /// and 50 gives 0.5.
    /// </summary>
    private float CalculateTensionFactor(TireSwingRopeModel model) {
      return Mathf.Clamp01((model.Rotatable.Mass - m_SlackMass) / (m_TautMass - m_SlackMass));
    }
  }
}
