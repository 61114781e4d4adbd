/*
 * Keys a rig's body parts; Body is the only key.
 */
namespace DravoVik.Rigs
{
    public enum BodyPartKey
    {
        Body
    }
}
