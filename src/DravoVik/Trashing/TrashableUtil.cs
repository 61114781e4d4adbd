/*
 * True only for objects that implement ITrashable and report themselves trashable; null gives
 * false.
 */
namespace DravoVik.Trashing {
  public class TrashableUtil {
    public static bool IsTrashable(object item) {
      return item is ITrashable && (item as ITrashable).IsTrashable;
    }
  }
}
