/*
 * A component that stores a service mode in a serialized field and exposes it read-only through
 * Mode.
 */
using UnityEngine;
using UnityEngine.Serialization;

// ReSharper disable once CheckNamespace
namespace GalviBex
{
    public class ServiceOptions : MonoBehaviour
    {
        [FormerlySerializedAs("Mode")] [SerializeField] private ServiceMode m_Mode;

        public ServiceMode Mode => m_Mode;

        /// <summary>
        /// Unity calls Reset when the component is first added or reset, so new instances start in
        /// Development.
        /// </summary>
        private void Reset()
        {
            m_Mode = ServiceMode.Development;
        }
    }
}
