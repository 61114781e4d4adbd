/*
 * Plays proximity audio for a rig when it is activated. The source is either a GameObject handed
 * to MusicManager or a clip played through AudioManager and then registered with MusicManager, and
 * this object acts as the proximity point in both cases. Deactivating or disabling stops the
 * player, unregisters it and returns it to the AudioManager pool. The rolloff, volume and moveable
 * values are read through a serialized AudioProximityPoint.
 */
using CalterelAudio;

using DravoVik.Audio;
using DravoVik.Core;

using CalterelUtils;

using UnityEngine;

namespace DravoVik.Rigs.Behaviours
{
    public class ProximityAudioBehaviour : MonoBehaviour, IRigBehaviour, IAudioProximityPoint
    {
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

        public GameObject AudioGameObject
        {
            get
            {
                return m_AudioGameObject;
            }
            set
            {
                m_AudioGameObject = value;
            }
        }

        public AudioClip AudioClip
        {
            get
            {
                return m_AudioClip;
            }
            set
            {
                m_AudioClip = value;
            }
        }

        /// <summary>
        /// This is Unity's editor Reset callback. It keeps an existing proximity object and binds
        /// its Moveable to the nearest one in the parent hierarchy.
        /// </summary>
        public void Reset()
        {
            m_ProximityAudio = m_ProximityAudio ?? new AudioProximityPoint();
            m_ProximityAudio.Moveable = GetComponentInParent<Moveable>();
        }

        protected void OnDisable()
        {
            Deactivate();
        }

        private AudioPlayer AudioPlayer { get; set; }

        /// <summary>
        /// The Disable attributes below name this method. It reports whether AudioGameObject is
        /// assigned, which is the case where PlayAudio ignores the clip and loop fields.
        /// </summary>
        private static bool DisableAudioClip(Object obj)
        {
            return (obj as ProximityAudioBehaviour).AudioGameObject;
        }

        private void PlayAudio()
        {
            if (!AudioPlayer)
            {
                // An assigned GameObject takes priority over the clip, and MusicManager hands back
                // the player it uses.
                if (AudioGameObject)
                {
                    AudioPlayer = MusicManager.Instance.PlayMusic(AudioGameObject, this);
                }
                else if (AudioClip)
                {
                    // This path expects AudioManager.Instance and MusicManager.Instance to exist,
                    // and uses m_IsLoop to decide whether the clip repeats.
                    AudioPlayer = AudioManager.Instance.Play(AudioClip);
                    AudioPlayer.Source.loop = m_IsLoop;
                    MusicManager.Instance.PlayMusic(AudioPlayer, this);
                }
            }
            else if (!AudioPlayer.IsPlaying)
            {
                // A player that has stopped is restarted and registered with MusicManager again.
                AudioPlayer.Source.Play();
                MusicManager.Instance.PlayMusic(AudioPlayer, this);
            }
        }

        private void StopAudio()
        {
            if (AudioPlayer)
            {
                // The player is cleared after pooling, so the next PlayAudio requests a new one
                // instead of reusing one the pool may hand out elsewhere.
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

        [Header("Audio")]
        [SerializeField]
        private GameObject m_AudioGameObject;

        [Disable(typeof(ProximityAudioBehaviour), "DisableAudioClip")]
        [SerializeField]
        private AudioClip m_AudioClip;

        [Disable(typeof(ProximityAudioBehaviour), "DisableAudioClip")]
        [SerializeField]
        private bool m_IsLoop;

        [Header("Proximity")]
        [SerializeField]
        private AudioProximityPoint m_ProximityAudio;
    }
}
