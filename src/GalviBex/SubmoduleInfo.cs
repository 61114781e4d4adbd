using System;
using SolsaRel.Submodules;

// ReSharper disable once CheckNamespace
namespace GalviBex
{
    /// <summary>
    /// Serializable so Unity can store it in serialized fields; it adds nothing to its base.
    /// </summary>
    [Serializable]
    public sealed class SubmoduleInfo : global::SolsaRel.Submodules.SubmoduleInfo
    {
    }
}
