using CalterelAudio;
using UnityEngine;

namespace DravoVik.Audio
{
    /// <summary>
    /// Plays the sound set up on an object or prefab: the clip, volume and loop of its AudioSource.
    /// </summary>
    public static class AudioUtil
    {
        /// <summary>
        /// Returns the playing player, or null when there is no object, no source or no clip, or
        /// the source is switched off.
        /// </summary>
        public static AudioPlayer PlayAudio(GameObject audio)
        {
            AudioSource source = audio ? audio.GetComponent<AudioSource>() : null;

            if (!source || !source.enabled || !source.clip)
            {
                return null;
            }

            AudioPlayer player = AudioManager.Instance.Play(source.clip);
            player.Source.loop = source.loop;
            player.Volume = source.volume;
            return player;
        }
    }
}
