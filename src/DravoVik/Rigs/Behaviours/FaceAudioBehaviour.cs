/*
 * Plays the audio clip of the linked FaceBehaviour's current expression when activated, and stops
 * it when deactivated or disabled. The AudioPlayer it gets from AudioManager is registered with
 * MusicManager using this object as the proximity point. The rolloff, volume and moveable values
 * that the proximity point needs are read through a serialized AudioProximityPoint. The player is
 * handed back to the pool on stop, so each new activation fetches a fresh one.
 */
using CalterelAudio;

using DravoVik.Audio;
using DravoVik.Core;

using UnityEngine;

namespace DravoVik.Rigs.Behaviours
{
    public class FaceAudioBehaviour : MonoBehaviour, IRigBehaviour, IAudioProximityPoint
    {
        /// <summary>
        /// PlayAudio reads FaceBehaviour.Expression, which FaceBehaviour sets in its Activate and
        /// clears in its Deactivate. If this behaviour is activated before the face behaviour, the
        /// expression can still be null and nothing plays.
        /// </summary>
        public void Activate()
        {
            PlayAudio();
        }

        public void Deactivate()
        {
            StopAudio();
        }

        public void UpdateBehaviour()
        {
            // nothing to do
        }

        public Moveable Moveable
        {
            get
            {
                return m_ProximityAudio.Moveable;
            }
        }

        public float AudioRolloffDistance
        {
            get
            {
                return m_ProximityAudio.AudioRolloffDistance;
            }
        }

        public float Volume
        {
            get
            {
                return m_ProximityAudio.Volume;
            }
            set
            {
                m_ProximityAudio.Volume = value;
            }
        }

        public AnimationCurve RolloffCurve
        {
            get
            {
                return m_ProximityAudio.RolloffCurve;
            }
        }

        public FaceBehaviour FaceBehaviour
        {
            get
            {
                return m_FaceBehaviour;
            }
            set
            {
                m_FaceBehaviour = value;
            }
        }

        /// <summary>
        /// This is Unity's editor Reset callback. It keeps an existing proximity object but rebinds
        /// its Moveable to the nearest one in the parent hierarchy.
        /// </summary>
        public void Reset()
        {
            m_FaceBehaviour = GetComponent<FaceBehaviour>();
            m_ProximityAudio = m_ProximityAudio ?? new AudioProximityPoint();
            m_ProximityAudio.Moveable = GetComponentInParent<Moveable>();
        }

        /// <summary>
        /// Deactivating on disable releases the player, so a disabled object does not keep a pooled
        /// player or a MusicManager registration.
        /// </summary>
        protected void OnDisable()
        {
            Deactivate();
        }

        /// <summary>
        /// A non-null value means this behaviour currently owns a player taken from AudioManager.
        /// </summary>
        private AudioPlayer AudioPlayer { get; set; }

        private void PlayAudio()
        {
            // There are two paths. Without a player, a new one is requested for the expression's
            // clip. With a player that has stopped, the same source is restarted and registered
            // again.
            if (!AudioPlayer)
            {
                if (FaceBehaviour && FaceBehaviour.Expression)
                {
                    AudioClip clip = FaceBehaviour.Expression.Audio.AudioClip;
                    if (clip)
                    {
                        AudioPlayer player = AudioManager.Instance.Play(clip);
                        // The player is kept only when it has a Source, because the loop flag and
                        // later restarts go through Source.
                        if (player && player.Source)
                        {
                            AudioPlayer = player;
                            // Whether the clip loops follows the expression's IsLoop setting.
                            AudioPlayer.Source.loop = FaceBehaviour.Expression.IsLoop;
                            if (MusicManager.Instance)
                            {
                                MusicManager.Instance.PlayMusic(AudioPlayer, this);
                            }
                        }
                    }
                }
            }
            else if (!AudioPlayer.IsPlaying)
            {
                AudioPlayer.Source.Play();
                if (MusicManager.Instance)
                {
                    MusicManager.Instance.PlayMusic(AudioPlayer, this);
                }
            }
        }

        private void StopAudio()
        {
            if (AudioPlayer)
            {
                // Each step checks that its manager still exists, and the player is cleared at the
                // end so the next PlayAudio asks for a new one.
                AudioPlayer.Stop();
                if (MusicManager.Instance)
                {
                    MusicManager.Instance.StopMusic(this);
                }
                if (AudioManager.Instance)
                {
                    AudioManager.Instance.PoolAudioPlayer(AudioPlayer);
                }
                AudioPlayer = null;
            }
        }

        [Header("Face")]
        [SerializeField]
        private FaceBehaviour m_FaceBehaviour;

        [Header("Proximity")]
        [SerializeField]
        private AudioProximityPoint m_ProximityAudio;
    }
}
