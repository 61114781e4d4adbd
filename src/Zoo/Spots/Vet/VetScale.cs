/*
 * Moves a scale platform as a damped spring toward its local origin, clamped vertically between
 * the lower and upper limits. Forces collect through ApplyForce and are spent and cleared by the
 * next UpdateScale. Progress reports how far down that range the platform sits.
 */
using DravoVik.Core;
using UnityEngine;

namespace Zoo.Spots.Vet {
  [RequireComponent(typeof(Moveable))]
  public class VetScale : MonoBehaviour {
    [Header("Motion Limits")]
    [Range(0f, 1f)]
    [SerializeField] private float m_UpperLimit;
    [Range(-1f, 0f)]
    [SerializeField] private float m_LowerLimit;
    [Header("Motion Response")]
    [Range(0f, 100f)]
    [SerializeField] private float m_Mass;
    [Header("Spring")]
    [Range(0f, 1f)]
    [SerializeField] private float m_Stiffness;
    [Range(0f, 1f)]
    [SerializeField] private float m_Damping;
    [Header("Passenger Weight")]
    [Range(0f, 1f)]
    [SerializeField] private float m_Gravity;

    private Moveable m_Body;

    /// <summary>
    /// 0 at the upper limit and 1 at the lower. With upper 0.2 and lower −0.6, y = −0.2 gives 0.5.
    /// </summary>
    public float Progress { get { return Mathf.InverseLerp(m_UpperLimit, m_LowerLimit, Body.LocalPosition.y); } }

    public void ApplyForce(Vector2 force) {
      ExternalForce += Vector2.Scale(force, Vector2.up); // Only apply vertical force
    }

    public void UpdateScale() {
      // The new velocity keeps (1 − damping) of the old one and adds (force − stiffness ×
      // position) / mass.
      Vector2 velocity = (1f - m_Damping) * Body.LocalVelocity + (ExternalForce - m_Stiffness * Body.LocalPosition) / m_Mass;
      Vector2 nextPosition = Body.LocalPosition + velocity;
      if (nextPosition.y < m_LowerLimit) {
        nextPosition.y = m_LowerLimit;
      }
      if (nextPosition.y > m_UpperLimit) {
        nextPosition.y = m_UpperLimit;
      }
      // Velocity is reset to the move actually made, so a clamped platform stops at the limit
      // instead of carrying speed past it.
      Body.LocalVelocity = nextPosition - Body.LocalPosition;
      Body.ApplyVelocity();
      ExternalForce = Vector2.zero;
    }

    public Moveable Body {
      get {
        m_Body = m_Body ?? GetComponent<Moveable>();
        return m_Body;
      }
    }

    public Vector2 Gravity { get { return m_Gravity * Vector2.down; } }
    private Vector2 ExternalForce { get; set; }
  }
}
