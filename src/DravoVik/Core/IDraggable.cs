namespace DravoVik.Core
{
    /// <summary>
    /// An item that is grabbed and moved toward the touch.
    /// </summary>
    public interface IDraggable : IGrabbable, IMoveable
    {
    }
}
