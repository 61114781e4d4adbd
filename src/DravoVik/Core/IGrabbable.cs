namespace DravoVik.Core
{
    /// <summary>
    /// An item that can be held by a touch through a Grabbable.
    /// </summary>
    public interface IGrabbable
    {
        Grabbable Grabbable { get; }
    }
}
