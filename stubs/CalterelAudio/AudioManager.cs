// Stand-in for the audio library: the manager that plays clips on pooled players.
using System.Collections.Generic;
using UnityEngine;

namespace CalterelAudio
{
    /// <summary>
    /// Plays clips on players kept as children; a player given back is hidden until it is reused.
    /// </summary>
    public class AudioManager : MonoBehaviour
    {
        private static AudioManager s_Instance;
        private readonly Stack<AudioPlayer> m_Pool = new Stack<AudioPlayer>();

        /// <summary>The manager in the scene, created on demand when there is none.</summary>
        public static AudioManager Instance
        {
            get
            {
                if (!s_Instance)
                    s_Instance = FindObjectOfType<AudioManager>() ?? new GameObject("AudioManager").AddComponent<AudioManager>();
                return s_Instance;
            }
        }

        /// <summary>Plays the clip from its start on a fresh or pooled player (volume 1, no loop); null for no clip.</summary>
        public AudioPlayer Play(AudioClip clip)
        {
            if (!clip) return null;
            AudioPlayer player = m_Pool.Count > 0 ? m_Pool.Pop() : CreatePlayer();
            player.gameObject.SetActive(true);
            player.Source.clip = clip;
            player.Source.loop = false;
            player.Volume = 1f;
            player.Source.Play();
            return player;
        }

        /// <summary>Stops the player and keeps it for the next Play.</summary>
        public void PoolAudioPlayer(AudioPlayer player)
        {
            player.Stop();
            player.gameObject.SetActive(false);
            m_Pool.Push(player);
        }

        private AudioPlayer CreatePlayer()
        {
            var go = new GameObject("AudioPlayer");
            go.transform.SetParent(transform, false);
            return go.AddComponent<AudioPlayer>();
        }
    }
}
