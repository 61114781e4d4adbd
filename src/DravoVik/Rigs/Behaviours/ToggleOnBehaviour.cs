/*
 * Advances a Toggle to its next child whenever the rig activates this behaviour; deactivation and
 * updates do nothing.
 */
using UnityEngine;

namespace DravoVik.Rigs.Behaviours {
  public class ToggleOnBehaviour : MonoBehaviour, IRigBehaviour {
    [SerializeField] private Toggles.Toggle m_Toggle;

    private Toggles.Toggle Toggle {
      get {
        // Uses a Toggle on the same object when none is assigned.
        m_Toggle = m_Toggle ?? GetComponent<Toggles.Toggle>();
        return m_Toggle;
      }
    }

    public void Activate() {
      Trigger();
    }

    public void Deactivate() {}

    public void UpdateBehaviour() {}

    private void Trigger() {
      if (Toggle) {
        Toggle.ToggleNext();
      }
    }
  }
}
