/*
 * Holds the swing's rope as a Rotatable driven by a Pendulum. UpdateModel runs one pendulum step,
 * and callers push the rope, cap its energy or read derived vectors. IsForcedTaut is only stored
 * here: the dragger sets it and the rope view reads it.
 */
using DravoVik.Core;
using UnityEngine;

namespace Zoo.Spots.TireSwing {
  [RequireComponent(typeof(Rotatable))]
  public class TireSwingRopeModel : MonoBehaviour {
    [Range(0f, 90f)]
    [SerializeField] private float m_AngleLimit;

    private Rotatable m_Rotatable;
    private Pendulum m_Pendulum;

    public void ApplyForce(Vector2 force) {
      Rotatable.ApplyForce(force);
    }

    /// <summary>
    /// The allowed energy is that of the rope at rest, swung AngleLimit degrees from its local
    /// radial vector. Above that, angular velocity is scaled by the square root of the ratio, since
    /// kinetic energy grows with speed squared. Example: limit 4 and actual 9 give × 2/3.
    /// </summary>
    public void ApplyEnergyLimit() {
      Vector2 radialVector = (Vector2)(Quaternion.AngleAxis(AngleLimit, Vector3.forward) * (Vector3)Rotatable.LocalRadialVector);
      float gravity = Pendulum.Gravity.y;
      float limitEnergy = Pendulum.CalculateEnergy(gravity, radialVector, Vector2.zero);
      float actualEnergy = Pendulum.CalculateEnergy(gravity, Rotatable.RadialVector, Rotatable.LinearVelocity);
      if (actualEnergy > limitEnergy) {
        Rotatable.AngularVelocity *= Mathf.Sqrt(limitEnergy / actualEnergy);
      }
    }

    /// <summary>
    /// m·v²·r/|r|² is a force of size m·v²/|r| along the radial vector. Mass 2, speed 3 and radius
    /// 1.5 give 12.
    /// </summary>
    public Vector2 CalculateTension() {
      return Rotatable.Mass * Rotatable.LinearVelocity.sqrMagnitude * Rotatable.RadialVector / Rotatable.RadialVector.sqrMagnitude;
    }

    /// <summary>
    /// Returns the radial vector scaled by the cosine between it and vector, so the length follows
    /// the angle, not vector's size. Zero input returns before any division.
    /// </summary>
    public Vector2 ProjectedVector(Vector2 vector) {
      if (vector == Vector2.zero) {
        return vector;
      }
      Vector2 radialVector = Rotatable.RadialVector;
      return radialVector * Vector2.Dot(vector, radialVector) / (vector.magnitude * radialVector.magnitude);
    }

    public void UpdateModel() {
      Pendulum.ApplyPendulum();
    }

    public float AngleLimit { get { return m_AngleLimit; } }
    public bool IsForcedTaut { get; set; }
    public Rotatable Rotatable {
      get {
        m_Rotatable = m_Rotatable ?? GetComponent<Rotatable>();
        return m_Rotatable;
      }
    }
    public Pendulum Pendulum {
      get {
        m_Pendulum = m_Pendulum ?? GetComponentInChildren<Pendulum>();
        return m_Pendulum;
      }
    }
  }
}
