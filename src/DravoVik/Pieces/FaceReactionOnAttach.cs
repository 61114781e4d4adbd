/*
 * Triggers a face reaction on the assigned TriggerRigReaction whenever this object receives an
 * AttachedMessage; other spot messages are ignored.
 */
using DravoVik.Spots;
using UnityEngine;

namespace DravoVik.Pieces
{
	public class FaceReactionOnAttach : MonoBehaviour, ISpotMessageReceiver 
	{
		[SerializeField] private TriggerRigReaction m_TriggerRigReaction;

		public void ReceiveMessage (SpotMessage message)
		{
			if (message is AttachedMessage)
			{
				React ();
			}
		}

		private TriggerRigReaction TriggerRigReaction {
			get {
				return m_TriggerRigReaction;
			}
		}

		private void React() {
			this.TriggerRigReaction.TriggerFaceReaction ();
		}
	}
}
