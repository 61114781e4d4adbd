using System;

namespace SolsaRel.Submodules
{
    /// <summary>
    /// Serializable base of the marker that each vendored submodule declares about itself.
    /// </summary>
    [Serializable]
    public abstract class SubmoduleInfo
    {
    }
}
