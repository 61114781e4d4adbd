namespace DravoVik.Rigs.Behaviours
{
    /// <summary>
    /// Marks a component that holds a serialized Face.
    /// </summary>
    public interface ISerializeFace
    {
    }
}
