// Stand-in for the audio library: a player wrapping one AudioSource.
using UnityEngine;

namespace CalterelAudio
{
    /// <summary>A pooled player; its volume is the source's volume.</summary>
    [RequireComponent(typeof(AudioSource))]
    public class AudioPlayer : MonoBehaviour
    {
        private AudioSource m_Source;

        public AudioSource Source => m_Source = m_Source ?? GetComponent<AudioSource>();

        public bool IsPlaying => Source.isPlaying;

        public float Volume
        {
            get => Source.volume;
            set => Source.volume = value;
        }

        public void Stop() => Source.Stop();
    }
}
