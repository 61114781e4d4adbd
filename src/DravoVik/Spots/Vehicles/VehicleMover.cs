/*
 * Moves a vehicle horizontally between a left and a right bound and spins its wheels to match.
 * Every velocity written through the Velocity property, whether from ApplyForce, friction or the
 * dragger, first passes through BoundVelocity.
 */
using UnityEngine;
using DravoVik.Core;

namespace DravoVik.Spots.Vehicles
{
  [RequireComponent(typeof(Moveable))]
  public class VehicleMover : MonoBehaviour
  {
    #region Editor Spectacle
    [Range(0f, 100f)]
    [SerializeField]
    private float m_Mass;

    [Range(0f, 1f)]
    [SerializeField]
    private float m_Friction;

    /* BEGIN REQUIRED GFX */
    [SerializeField]
    private Rotatable[] m_Wheels;

    [Range(-150f, 0f)]
    [SerializeField]
    private float m_LeftBound;

    [Range(0f, 150f)]
    [SerializeField]
    private float m_RightBound;
    /* END REQUIRED GFX */
    #endregion

    #region Privates
    private Moveable m_Moveable;
    #endregion

    #region Public Interface
    /// <summary>
    /// Force over mass: force (10, 0) with mass 5 adds (2, 0) before bounding.
    /// </summary>
    public void ApplyForce(Vector2 force)
    {
      Velocity += force / m_Mass;
    }
    /// <summary>
    /// Friction is applied through the setter, so the speed is also bounded again against the
    /// current position.
    /// </summary>
    public void UpdateMover()
    {
      Velocity *= (1f - m_Friction);
      Moveable.ApplyVelocity();
      foreach (Rotatable wheel in Wheels)
      {
        // Wheel spin is the horizontal speed over wheel.Length, with the sign flipped: v.x 2 and
        // Length 0.5 give -4.
        wheel.AngularVelocity = -Velocity.x / wheel.Length;
        wheel.ApplyVelocity();
      }
    }
    #endregion

    #region Helpers
    /// <summary>
    /// Drops vertical motion and caps the speed at 0.2 times the distance left to the bound ahead.
    /// At x 90 with a right bound of 100, a rightward speed is capped at 2. At or past that bound
    /// the cap is zero, while motion away from it is still allowed.
    /// </summary>
    private Vector2 BoundVelocity(Vector2 velocity)
    {
      Vector2 position = Moveable.LocalPosition;
      float leftMargin = Mathf.Max(0, position.x - m_LeftBound);
      float rightMargin = Mathf.Max(0, m_RightBound - position.x);
      float margin = velocity.x < 0 ? leftMargin : rightMargin;
      float handling = 0.2f;
      float maxSpeed = handling * margin;
      velocity = Vector2.Scale(velocity, Vector2.right);
      velocity = Vector2.ClampMagnitude(velocity, maxSpeed);
      return velocity;
    }
    #endregion

    #region Privatey Bits
    private Moveable Moveable
    {
      get
      {
        m_Moveable =
          m_Moveable ??
          GetComponent<Moveable>();
        return m_Moveable;
      }
    }
    private Rotatable[] Wheels
    {
      get
      {
        return m_Wheels;
      }
    }
    public Vector2 Position
    {
      get
      {
        return Moveable.Position;
      }
    }
    public Vector2 Velocity
    {
      get
      {
        return Moveable.Velocity;
      }
      set
      {
        Moveable.Velocity = BoundVelocity(value);
      }
    }
    #endregion
  }
}
