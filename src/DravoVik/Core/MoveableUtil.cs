namespace DravoVik.Core
{
    /// <summary>
    /// Reaches an item's Moveable through IMoveable, or null.
    /// </summary>
    public static class MoveableUtil
    {
        public static Moveable GetMoveable(this object item)
        {
            return item is IMoveable ? (item as IMoveable).Moveable : null;
        }
    }
}
