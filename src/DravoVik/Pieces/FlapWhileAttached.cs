/*
 * Drives the assigned bird wing flappers from spot messages: an AttachedMessage sets every
 * flapper's target amount to 1 and a DetachedMessage sets it back to 0. Other messages leave them
 * as they are.
 */
using DravoVik.Rigs.Bird;
using DravoVik.Spots;
using UnityEngine;

namespace DravoVik.Pieces
{
	public class FlapWhileAttached : MonoBehaviour, ISpotMessageReceiver 
	{
		[SerializeField] private BirdWingFlapper[] m_Flappers;

		public void ReceiveMessage (SpotMessage message)
		{
			if (message is AttachedMessage)
			{
				StartFlapping (Flappers);
			}

			else if (message is DetachedMessage)
			{
				StopFlapping (Flappers);
			}
		}

		private BirdWingFlapper[] Flappers {
			get {
				return m_Flappers;
			}
		}

		/// <summary>
		/// A target of 1 asks for full flapping and 0 for none; each flapper's own code moves
		/// toward the target.
		/// </summary>
		private void StartFlapping (BirdWingFlapper[] flappers)
		{
			foreach (BirdWingFlapper flapper in flappers)
			{
				flapper.TargetAmount = 1.0F;
			}
		}

		private void StopFlapping (BirdWingFlapper[] flappers)
		{
			foreach (BirdWingFlapper flapper in flappers)
			{
				flapper.TargetAmount = 0.0F;
			}
		}
	}
}
