using UnityEngine;
using DravoVik.Core;

namespace DravoVik.Toggles {
  public class ToggleWithRotation : MonoBehaviour {
    [Space]
    [SerializeField] private Toggle m_Toggle;
    [SerializeField] private Rotatable m_Rotatable;

    [Header("Interval")]
    [Range(0f, 180f)]
    [SerializeField] private float m_RotationInterval;

    // The multiple of the interval last turned past; none before the first frame.
    private float m_Turn = float.NaN;

    private Toggle Toggle {
      get {
        return m_Toggle;
      }
    }

    private Rotatable Rotatable {
      get {
        return m_Rotatable;
      }
    }

    public float RotationInterval {
      get {
        return m_RotationInterval;
      }

      set {
        m_RotationInterval = value;
      }
    }

    private void Reset() {
      m_RotationInterval = 0f;
    }

    private void Update() {
      UpdateToggle();
    }

    private void UpdateToggle() {
      // Fires on the frame the rotation turns past a multiple of the interval, e.g. interval 90
      // from 85 to 95 degrees or back; an interval of 0 never fires.
      float turn = Rotatable ? Mathf.Floor(Rotatable.Degrees / RotationInterval) : float.NaN;
      if (Rotatable && Toggle && RotationInterval > 0f && turn != m_Turn && !float.IsNaN(m_Turn)) {
        Toggle.ToggleNext();
      }
      m_Turn = turn;
    }
  }
}
