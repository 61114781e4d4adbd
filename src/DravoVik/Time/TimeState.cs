/*
 * Has two values; Day is first, so it is the enum's default (0).
 */
namespace DravoVik.Time {
  public enum TimeState {
    Day,
    Night
  }
}
