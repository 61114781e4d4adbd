using System;
using DravoVik.Core;
using UnityEngine;

namespace DravoVik.Audio
{
    /// <summary>
    /// The proximity settings of a sound: where it is, how far it carries and how loud it is.
    /// </summary>
    [Serializable]
    public class AudioProximityPoint : IAudioProximityPoint
    {
        [SerializeField]
        private Moveable m_Moveable;

        [Range(0f, 100f)]
        [SerializeField]
        private float m_AudioRolloffDistance = 10f;

        [Range(0f, 1f)]
        [SerializeField]
        private float m_Volume = 1f;

        /// <summary>
        /// Volume over distance, with the distance as a fraction of AudioRolloffDistance.
        /// </summary>
        [SerializeField]
        private AnimationCurve m_RolloffCurve = AnimationCurve.Linear(0f, 1f, 1f, 0f);

        public Moveable Moveable
        {
            get { return m_Moveable; }
            set { m_Moveable = value; }
        }

        public float AudioRolloffDistance
        {
            get { return m_AudioRolloffDistance; }
        }

        public float Volume
        {
            get { return m_Volume; }
            set { m_Volume = value; }
        }

        public AnimationCurve RolloffCurve
        {
            get { return m_RolloffCurve; }
        }
    }
}
