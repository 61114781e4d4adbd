using System.Collections.Generic;
using UnityEngine;

namespace DravoVik.Spots {

/// <summary>
/// Keeps track of all instances of <see cref="ISpotDriver"/> to let them update
/// in a frame independent from the <see cref="MonoBehaviour"/> lifecycle.
/// </summary>
public class SpotManager : MonoBehaviour {

  #region Standard Accessor

  private static SpotManager s_Instance;

  public static SpotManager Instance {
    get {
      // The found instance is cached; OnDestroy clears it so a later scene can find a new one.
      // Returns null when none exists, and the drivers' OnEnable then throws.
      s_Instance = s_Instance ?? Object.FindObjectOfType<SpotManager>();
      return s_Instance;
    }
  }

  private static void OnDestroy(SpotManager instance) {
    if (s_Instance == instance) {
      s_Instance = null;
    }
  }

  private void OnDestroy() {
    OnDestroy(this);
  }

  #endregion

  #region Driver Registry

  // Driver registry.

  public void AddDriver(ISpotDriver driver) {
    DriverRegistry.Add(driver);
  }

  public void RemoveDriver(ISpotDriver driver) {
    DriverRegistry.Remove(driver);
  }

  public void UpdateDrivers() {
    DriverRegistry.Update();
  }

  #endregion

  #region Spot Driver Registry (Inner Class)

  /// <summary>
  /// Contains references to drivers and updates them by their priority.
  /// </summary>
  private class SpotDriverRegistry {
    private DravoVik.Utils.Collections.SortedSet<ISpotDriver> m_Drivers;

    public void Add(ISpotDriver driver) {
      Drivers.Add(driver);
    }

    public void Remove(ISpotDriver driver) {
      Drivers.Remove(driver);
    }

    public void Update() {
      // Drivers run in comparer order each time UpdateDrivers is called. A copy is stepped, as a
      // driver's step may enable or disable drivers (a stashed piece that carries one).
      foreach (var driver in Drivers.Contents.ToArray()) {
        driver.UpdateDriver();
      }
    }

    private DravoVik.Utils.Collections.SortedSet<ISpotDriver> Drivers {
      get {
        m_Drivers = m_Drivers ?? new DravoVik.Utils.Collections.SortedSet<ISpotDriver>(Compare);
        return m_Drivers;
      }
    }

    private int Compare(ISpotDriver x, ISpotDriver y) {
      // Only the sign of the priority difference is kept, so higher priority sorts first and equal
      // priorities compare as 0.
      var result = y.DriverPriority - x.DriverPriority;
      var sign   = Mathf.Sign(result);
      // Priorities 5 and 2 give a difference of minus 3, clamped to 1 in size, so the result is
      // minus 1.
      var ceil   = Mathf.Ceil(Mathf.Clamp01(Mathf.Abs(result)));
      var value  = sign * ceil;
      return (int)value;
    }
  }

  private SpotDriverRegistry m_DriverRegistry;

  private SpotDriverRegistry DriverRegistry {
    get {
      m_DriverRegistry = m_DriverRegistry ?? new SpotDriverRegistry();
      return m_DriverRegistry;
    }
  }

  #endregion
}

} // namespace DravoVik.Spots
