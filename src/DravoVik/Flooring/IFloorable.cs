/*
 * Gives an item's Floorable, which FloorableUtil and Floorer read to land it.
 */
namespace DravoVik.Flooring
{
    public interface IFloorable
    {
        Floorable Floorable { get; }
    }
}
