/*
 * Bobs a Moveable up and down on a sine wave. Each UpdateBob advances a phase by one fixed time
 * step times m_Freq, wrapped to [0, 1). It then sets the velocity that lands the body at m_Amp ×
 * sin(2π·phase) above its local origin.
 */
using DravoVik.Core;
using UnityEngine;

namespace Zoo.Spots.Weather {

  [RequireComponent(typeof(Moveable))]
  public class WeatherCloudBobber : MonoBehaviour {

    [Range(0f, 1f)]
    [SerializeField] private float m_Amp;
    [Range(0f, 1f)]
    [SerializeField] private float m_Freq;

    private Moveable m_Moveable;

    public void UpdateBob() {
      UpdatePhase();
      UpdateMoveable();
    }

    public Moveable Moveable {
      get {
        m_Moveable = m_Moveable ?? GetComponent<Moveable>();
        return m_Moveable;
      }
    }

    private float Phase { get; set; }

    private void UpdatePhase() {
      // With m_Freq 0.5 and a 0.02 fixed step, the phase grows 0.01 per call: one full bob every
      // 100 calls.
      Phase += UnityEngine.Time.fixedDeltaTime * m_Freq;
      Phase %= 1f;
    }

    private void UpdateMoveable() {
      float angle = 2f * Mathf.PI * Phase;
      Vector2 position = m_Amp * Mathf.Sin(angle) * Vector2.up;
      Moveable.LocalVelocity = position - Moveable.LocalPosition;
      Moveable.ApplyVelocity();
    }
  }
}
