/*
 * Applies FaceExpression assets to every FacePart under this face: it plays one voiceover unless
 * told to skip, swaps each part's mesh by key, and stamps the change time. Reapplying the current
 * expression does nothing. Applying the transition expression leaves the timestamp alone, so
 * TimeSinceExpressionChange keeps counting from the last other expression.
 */
using UnityEngine;

namespace DravoVik.Rigs
{
	public class Face : MonoBehaviour
	{
		public FaceExpression Expression { get; private set; }

		public Eye[] Eyes { get { m_Eyes = m_Eyes ?? GetComponentsInChildren<Eye>(); return m_Eyes; } }
		public Vector2 Position { get { return Transform.position; } }
		/// <summary>
		/// Before any timed change the stamp is 0, so this is the time since start.
		/// </summary>
		public float TimeSinceExpressionChange { get { return UnityEngine.Time.time - ExpressionTimestamp; } }

		public FaceExpression Transition { get { return m_Transition; } }
		public float TransitionDuration { get { return m_TransitionDuration; } }

		private float ExpressionTimestamp { get; set; }
		/// <summary>
		/// Gathered once on first use. Parts added later are not updated.
		/// </summary>
		private FacePart[] Parts { get { m_Parts = m_Parts ?? GetComponentsInChildren<FacePart>(); return m_Parts; } }
		public Transform Transform { get { return transform; } }

		[SerializeField]
		private FaceExpression m_Transition;

		[Range(0, 1)]
		[SerializeField]
		private float m_TransitionDuration;

		private Eye[] m_Eyes;

		private FacePart[] m_Parts;

		public void ApplyExpression(FaceExpression expression, bool skipAudio = false)
		{
			// The expression must be non-null, since its audio and meshes are read.
			if (Expression != expression)
			{
				if (!skipAudio)
				{
					// Audio gives a randomly picked voiceover on each read, so it is read once and
					// the clip check, the clip and its volume all come from that entry.
					var audio = expression.Audio;
					if (audio.AudioClip)
					{
						// The volume is set only when the manager returns a player.
						var player = CalterelAudio.AudioManager.Instance.Play(audio.AudioClip);

						if (player)
						{
							player.Volume = audio.Volume;
						}
					}
				}

				foreach (var part in Parts)
				{
					// Parts whose key has no mesh in the expression get a null mesh.
					part.Mesh = expression.GetMesh(part.Key);
				}

				if (Transition != expression)
				{
					ExpressionTimestamp = UnityEngine.Time.time;
				}

				Expression = expression;
			}
		}
	}
}
