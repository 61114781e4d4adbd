namespace DravoVik.Spots {

/// <summary>
/// One step of a spot's simulation, run by the SpotManager from the highest priority down.
/// </summary>
public interface ISpotDriver {
  void UpdateDriver();

  int DriverPriority { get; }
}

}
