/*
 * Lets an implementer hand out a SpotMessageRouter through a read-only property.
 */
namespace DravoVik.Spots {

public interface ISpotMessageRouter {
  SpotMessageRouter SpotMessageRouter { get; }
}

}
