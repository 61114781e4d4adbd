/*
 * Declares one read-only bool property, IsTrashable, that each implementer must answer.
 */
namespace DravoVik.Trashing {
  public interface ITrashable {
    bool IsTrashable { get; }
  }
}
