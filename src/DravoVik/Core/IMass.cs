namespace DravoVik.Core
{
    public interface IMass
    {
        float Mass { get; }
    }
}
