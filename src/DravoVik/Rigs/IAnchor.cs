using System;

namespace DravoVik.Rigs
{
    /// <summary>
    /// Follows an IDock; raises OnDidApplyAnchor after each follow.
    /// </summary>
    public interface IAnchor
    {
        event Action<IAnchor> OnDidApplyAnchor;

        IDock Dock { get; set; }
    }
}
