/*
 * Exposes a settable ILookTarget, the kind kept in a LookTargetMap.
 */
namespace DravoVik.Looking
{
    public interface ILookBehaviour
    {
        ILookTarget Target { get; set; }
    }
}
