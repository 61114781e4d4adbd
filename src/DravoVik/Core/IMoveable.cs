namespace DravoVik.Core
{
    /// <summary>
    /// An item that moves through a Moveable.
    /// </summary>
    public interface IMoveable
    {
        Moveable Moveable { get; }
    }
}
