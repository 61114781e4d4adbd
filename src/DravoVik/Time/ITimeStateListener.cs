/*
 * Declares one callback through which an implementer receives a TimeState value.
 */
namespace DravoVik.Time {
  public interface ITimeStateListener {
    void TimeStateChanged(TimeState timeState);
  }
}
