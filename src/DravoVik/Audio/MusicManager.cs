using System.Collections.Generic;
using CalterelAudio;
using UnityEngine;

namespace DravoVik.Audio
{
    /// <summary>
    /// Keeps playing sounds at a volume set by their distance from the listener (the camera), and
    /// fades them all in and out together.
    /// </summary>
    public class MusicManager : MonoBehaviour
    {
        private static MusicManager s_Instance;

        [Range(0f, 10f)]
        [SerializeField]
        private float m_FadeDuration = 1f;

        private Dictionary<IAudioProximityPoint, AudioPlayer> m_Players;
        // Silent until the scene fades the music in.
        private float m_Fade;
        private float m_FadeTarget;

        public static MusicManager Instance
        {
            get
            {
                s_Instance = s_Instance ?? FindObjectOfType<MusicManager>();
                return s_Instance;
            }
        }

        /// <summary>
        /// While false, nothing is played through the music manager.
        /// </summary>
        public static bool IsEnabled { get; set; } = true;

        public void FadeIn()
        {
            m_FadeTarget = 1f;
        }

        public void FadeOut()
        {
            m_FadeTarget = 0f;
        }

        /// <summary>
        /// Takes over the volume of a playing player for the point; a point has one player at a
        /// time. While disabled, the player is stopped instead.
        /// </summary>
        public void PlayMusic(AudioPlayer player, IAudioProximityPoint point)
        {
            if (!IsEnabled)
            {
                player.Stop();
                return;
            }

            Players[point] = player;
            UpdateVolume(player, point);
        }

        /// <summary>
        /// Plays the sound set up on the prefab for the point; null when nothing plays.
        /// </summary>
        public AudioPlayer PlayMusic(GameObject prefab, IAudioProximityPoint point)
        {
            AudioPlayer player = IsEnabled ? AudioUtil.PlayAudio(prefab) : null;

            if (player)
            {
                PlayMusic(player, point);
            }

            return player;
        }

        /// <summary>
        /// Lets go of the point's player; stopping and pooling it is left to the caller.
        /// </summary>
        public void StopMusic(IAudioProximityPoint point)
        {
            Players.Remove(point);
        }

        private Dictionary<IAudioProximityPoint, AudioPlayer> Players
        {
            get
            {
                m_Players = m_Players ?? new Dictionary<IAudioProximityPoint, AudioPlayer>();
                return m_Players;
            }
        }

        private Transform Listener
        {
            get { return Camera.main.transform; }
        }

        private void Update()
        {
            m_Fade = Mathf.MoveTowards(m_Fade, m_FadeTarget, UnityEngine.Time.deltaTime / m_FadeDuration);

            foreach (KeyValuePair<IAudioProximityPoint, AudioPlayer> pair in Players)
            {
                UpdateVolume(pair.Value, pair.Key);
            }
        }

        private void OnDestroy()
        {
            if (s_Instance == this)
            {
                s_Instance = null;
            }
        }

        /// <summary>
        /// The curve is read at the distance over the rolloff distance: with a linear 1-to-0 curve
        /// and a rolloff of 10, a point 5 away plays at half its volume.
        /// </summary>
        private void UpdateVolume(AudioPlayer player, IAudioProximityPoint point)
        {
            float distance = Vector2.Distance(point.Moveable.Position, Listener.position);
            float rolloff = point.RolloffCurve.Evaluate(distance / point.AudioRolloffDistance);

            player.Volume = rolloff * point.Volume * m_Fade;
        }
    }
}
