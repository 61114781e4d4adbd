/*
 * Empty anchor subclass; its type is its lookup key in Alignable.
 */
namespace DravoVik.Core
{
    public class ButtAnchor : AlignableAnchor {}
}
