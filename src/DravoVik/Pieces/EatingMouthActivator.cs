/*
 * Turns an EatingMouth on and off from rig messages: focus on an edible look target activates it,
 * while a defocus or an eat reaction deactivates it. Nothing happens when no mouth is assigned.
 */
using DravoVik.Rigs.Behaviours;
using UnityEngine;

namespace DravoVik.Pieces
{
	public class EatingMouthActivator : MonoBehaviour, IRigBehaviourMessageReceiver
	{
		[SerializeField] private EatingMouth m_Mouth;

		public void ReceiveMessage (RigBehaviourMessage message)
		{
			if (Mouth)
			{
				if (IsActivateMessage (message))
				{
					Mouth.Activate ();
				}

				else if (IsDeactivateMessage (message))
				{
					Mouth.Deactivate ();
				}
			}
		}
			

		private EatingMouth Mouth {
			get {
				return m_Mouth;
			}
		}

		/// <summary>
		/// True only for a LookTargetFocusMessage whose target is edible; any other message type
		/// returns false.
		/// </summary>
		private bool IsActivateMessage (RigBehaviourMessage message)
		{
			LookTargetFocusMessage lookTargetFocusMessage
				= message as LookTargetFocusMessage;

			if (null == lookTargetFocusMessage)
			{
				return false;
			}

			if (!lookTargetFocusMessage.IsEdible)
			{
				return false;
			}

			return true;
		}


		private bool IsDeactivateMessage (RigBehaviourMessage message)
		{
			return 
				message is LookTargetDefocusMessage ||
				message is TriggerEatReactionMessage;
		}
	}
}
