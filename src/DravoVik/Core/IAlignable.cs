namespace DravoVik.Core
{
    public interface IAlignable
    {
        Alignable Alignable { get; }
    }
}
