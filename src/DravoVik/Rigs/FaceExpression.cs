/*
 * Holds a face expression asset: one mesh per FacePartKey plus a list of voiceovers with volumes.
 * Audio returns a random entry on each read, so callers needing a consistent clip read it once.
 */
using UnityEngine;
using System;

namespace DravoVik.Rigs
{
	[Serializable]
	public struct AudioClipWithVolume : ISerializationCallbackReceiver
	{
		public AudioClip AudioClip { get { return m_Audio; } set { m_Audio = value; } }
		public float Volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }

		[SerializeField]
		private AudioClip m_Audio;

		[Range(0, 1)]
		[SerializeField]
		private float m_Volume;

		/// <summary>
		/// Data saved before this flag existed loads it as false, and OnAfterDeserialize then sets
		/// the volume to 1. Once saved, the flag is true and the stored volume is kept.
		/// </summary>
		[HideInInspector]
		[SerializeField]
		private bool m_HasEverBeenSerialized;

		public void OnBeforeSerialize()
		{
			m_HasEverBeenSerialized = true;
		}
		
		public void OnAfterDeserialize()
		{
			if (!m_HasEverBeenSerialized)
			{
				m_Volume = 1f;
			}
		}
	}

	public class FaceExpression : ScriptableObject
	{
		public AudioClipWithVolume Audio { get { return GetRandomVoiceover(); } }
		public bool IsLoop { get { return m_IsLoop; } }

		[Header("General")]
		[SerializeField]
		private bool m_IsLoop;

		[Header("Audio")]
		[SerializeField]
		private AudioClipWithVolume[] m_Voiceovers;

		[Header("Meshes")]
		[HideInInspector]
		[SerializeField]
		private Mesh[] m_Meshes = new Mesh[Enum.GetValues(typeof(FacePartKey)).Length];

		public Mesh GetMesh(FacePartKey key)
		{
			return m_Meshes[(int)key];
		}

		private AudioClipWithVolume GetRandomVoiceover()
		{
			if ((m_Voiceovers != null) && (m_Voiceovers.Length > 0))
			{
				// The integer Random.Range excludes the upper bound, so any index from 0 to
				// Length-1 can be picked.
				return (m_Voiceovers[UnityEngine.Random.Range(0, m_Voiceovers.Length)]);
			}

			// With no voiceovers, the result has no clip and a volume of 0, which Face treats as
			// silence.
			return default(AudioClipWithVolume);
		}
	}
}
