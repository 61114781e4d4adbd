/*
 * Registers with the SpotManager while enabled. On each driver update it forwards to the first
 * WeatherCloud found in its children, at a fixed priority of 0.
 */
using DravoVik.Spots;
using UnityEngine;

namespace Zoo.Spots.Weather {
  public class WeatherCloudDriver : MonoBehaviour, ISpotDriver {

    private WeatherCloud m_WeatherCloud;

    public void UpdateDriver() {
      this.WeatherCloud.UpdateWeatherCloud();
    }

    public int DriverPriority { get { return 0; } }

    private WeatherCloud WeatherCloud {
      get {
        m_WeatherCloud = m_WeatherCloud ?? GetComponentInChildren<WeatherCloud>();
        return m_WeatherCloud;
      }
    }

    private void OnEnable() {
      SpotManager.Instance.AddDriver(this);
    }

    private void OnDisable() {
      SpotManager.Instance.RemoveDriver(this);
    }
  }
}
