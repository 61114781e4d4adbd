using System;
using UnityEngine;

namespace DravoVik.Rigs
{
    /// <summary>
    /// A frame that anchors follow; it raises OnDidUpdate only when UpdateDock is called.
    /// </summary>
    public interface IDock
    {
        event Action<IDock> OnDidUpdate;

        Transform Transform { get; }

        void UpdateDock();
    }
}
