/*
 * Makes the rope swing in reaction to its carrier's movement. Each acceleration reported by the
 * Moveable, which is looked up in a parent unless it is set, pushes the rope model the opposite
 * way, scaled by m_Response. The model's energy limit is then applied.
 */
using DravoVik.Core;
using UnityEngine;

namespace Zoo.Spots.TireSwing {
  public class TireSwingMotionReactor : MonoBehaviour {
    [SerializeField] private Moveable m_MotionSource;
    [SerializeField] private TireSwingRopeModel m_Target;
    [Range(0f, 1f)]
    [SerializeField] private float m_Response;

    public Moveable MotionSource {
      get {
        m_MotionSource = m_MotionSource ?? GetComponentInParent<Moveable>();
        return m_MotionSource;
      }
    }
    public TireSwingRopeModel Target {
      get {
        m_Target = m_Target ?? GetComponent<TireSwingRopeModel>();
        return m_Target;
      }
    }

    private void OnEnable() {
      SubscribeToMoveable(MotionSource);
    }

    private void OnDisable() {
      UnsubscribeFromMoveable(MotionSource);
    }

    private void OnAccelerate(Moveable moveable, Vector2 acceleration) {
      ApplyReaction(Target, acceleration);
    }

    private void SubscribeToMoveable(Moveable moveable) {
      UnsubscribeFromMoveable(moveable);
      if (moveable) {
        moveable.OnDidAccelerate += OnAccelerate;
      }
    }

    private void UnsubscribeFromMoveable(Moveable moveable) {
      if (moveable) {
        moveable.OnDidAccelerate -= OnAccelerate;
      }
    }

    /// <summary>
    /// Example: acceleration (2, 0) with m_Response 0.5 pushes with (−1, 0). The energy cap then
    /// trims any swing the push made too large.
    /// </summary>
    private void ApplyReaction(TireSwingRopeModel target, Vector2 acceleration) {
      if (target) {
        target.ApplyForce(-m_Response * acceleration);
        target.ApplyEnergyLimit();
      }
    }
  }
}
