using UnityEngine;

namespace DravoVik.Audio
{
    /// <summary>
    /// Plays a sound whenever this object is enabled.
    /// </summary>
    public class AudioOnEnable : MonoBehaviour
    {
        /// <summary>
        /// An object or prefab with an AudioSource, played through AudioUtil.
        /// </summary>
        [SerializeField]
        private GameObject m_Audio;

        /// <summary>
        /// While false, enabling plays nothing.
        /// </summary>
        public static bool IsEnabled { get; set; } = true;

        private void OnEnable()
        {
            if (IsEnabled)
            {
                AudioUtil.PlayAudio(m_Audio);
            }
        }
    }
}
