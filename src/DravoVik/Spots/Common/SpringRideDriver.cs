using UnityEngine;

namespace DravoVik.Spots.Common {

/// <summary>
/// A wrapper for <see cref="SpringRideDragger"/> in the context of <see cref="SpotManager"/>.
/// </summary>
/// <seealso cref="SpringRideDragger"/>
public class SpringRideDriver : MonoBehaviour, ISpotDriver {
  
  #region ISpotDriver

  /// <inheritdoc />
  /// <remarks>Obeys the effect of <see cref="Time.timeScale"/>.</remarks>
  public void UpdateDriver() {
    // Throws if no dragger is found among the children, since the lookup result is not checked.
    RideDragger.UpdateDragger();
  }

  #endregion

  #region Ride Dragger

  /// <inheritdoc cref="ISpotDriver.DriverPriority" />
  public int DriverPriority { get { return 0; } }

  private SpringRideDragger m_RideDragger;

  private SpringRideDragger RideDragger {
    get {
      // The lookup retries while nothing is found, so a dragger added later is still picked up.
      m_RideDragger = m_RideDragger ?? GetComponentInChildren<SpringRideDragger>();
      return m_RideDragger;
    }
  }

  #endregion

  #region MonoBehaviour

  private void OnEnable() {
    SpotManager.Instance.AddDriver(this);
  }

  private void OnDisable() {
    SpotManager.Instance.RemoveDriver(this);
  }

  #endregion

}
} // namespace DravoVik.Spots.Common
