/*
 * Advances a Toggle each time a PassiveTouchSensor fires, listening only while enabled. Either
 * reference falls back to a component on the same GameObject when left unassigned, looked up on
 * first use and cached.
 */
using UnityEngine;

using DravoVik.Core;

namespace DravoVik.Toggles {
  public class ToggleOnPassiveTouch : MonoBehaviour {
    [SerializeField] private Toggle m_Toggle;
    [SerializeField] private PassiveTouchSensor m_Sensor;

    private Toggle Toggle {
      get {
        m_Toggle = m_Toggle ?? GetComponent<Toggle>();
        return m_Toggle;
      }
    }

    private PassiveTouchSensor Sensor {
      get {
        m_Sensor = m_Sensor ?? GetComponent<PassiveTouchSensor>();
        return m_Sensor;
      }
    }

    private void OnEnable() {
      SubscribeToSensor(Sensor);
    }

    private void OnDisable() {
      UnsubscribeFromSensor(Sensor);
    }

    private void OnTrigger() {
      if (this.Toggle) this.Toggle.ToggleNext();
    }

    private void SubscribeToSensor(PassiveTouchSensor sensor) {
      // Removing first keeps the handler from being added twice.
      UnsubscribeFromSensor(sensor);

      if (sensor) {
        sensor.OnTrigger += OnTrigger;
      }
    }

    private void UnsubscribeFromSensor(PassiveTouchSensor sensor) {
      if (sensor) {
        sensor.OnTrigger -= OnTrigger;
      }
    }
  }
}
