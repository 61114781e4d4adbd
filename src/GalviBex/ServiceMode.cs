namespace GalviBex
{
    /// <summary>
    /// Which analytics service a scene talks to.
    /// </summary>
    public enum ServiceMode
    {
        Development,
        Production
    }
}
