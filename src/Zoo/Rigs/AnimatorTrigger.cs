/*
 * A rig behaviour whose Activate restarts the serialized Animator's named state on layer 0.
 * Deactivate and UpdateBehaviour do nothing.
 */
using UnityEngine;
using DravoVik.Rigs.Behaviours;

namespace Zoo.Rigs {
	public class AnimatorTrigger : MonoBehaviour, IRigBehaviour {

		[SerializeField] Animator m_Animator = null;
		[SerializeField] string m_StateName = null;
	
		Animator Animator { get { return m_Animator; } }
		string StateName { get { return m_StateName; } }

		public void Activate() { AnimatorPlay(); }
		public void Deactivate() { }
		public void UpdateBehaviour() { }

		void AnimatorPlay() {
			// Normalized time 0f starts the state from its beginning, even when it is already
			// playing.
			Animator.Play(StateName, 0, 0f);
		}
	}
}
