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
      // Fires on every frame the rotation sits within the first degree of a multiple of the
      // interval, e.g. interval 90 at 90.4 degrees; an interval of 0 gives NaN and never fires.
      if (Rotatable && Toggle && Mathf.Floor(Rotatable.Degrees % RotationInterval) == 0f) {
        Toggle.ToggleNext();
      }
    }
  }
}
