/*
 * Single scene-wide front for the PieceInventory beneath it. Pieces handed out by GetPiece are
 * added to an active set and removed when stashed successfully, and OnStashed reports each
 * successful stash. Instance finds the manager with FindObjectOfType on first access and is
 * cleared when that manager is destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DravoVik.Pieces
{
	public class PieceManager : MonoBehaviour
	{
		private static PieceManager s_Instance;

		public static PieceManager Instance 
		{
			get {
				s_Instance
					= s_Instance
					?? FindObjectOfType<PieceManager> ();

				return s_Instance;
			}
		}


		/// <summary>
		/// Clears the instance only when it matches, so destroying a different PieceManager leaves
		/// Instance as it is.
		/// </summary>
		private static void OnDestroy (PieceManager instance)
		{
			if (s_Instance == instance)
			{
				s_Instance = null;
			}
		}


		public Action<IPiece> OnStashed;

		/// <summary>
		/// Pieces handed out and not yet stashed.
		/// </summary>
		private HashSet<IPiece> m_ActivePieces;

		private PieceInventory m_Inventory;


		public IPiece GetPiece (string sku)
		{
			IPiece piece
				= Inventory.GetPiece (sku);
				
			if (piece != null)
			{
				ActivePieces.Add (piece);
			}

			return piece;
		}


		public bool StashPiece (IPiece piece)
		{
			bool success =
				Inventory.StashPiece (piece);

			if (success)
			{
				ActivePieces.Remove (piece);

				if (null != OnStashed)
				{
					OnStashed (piece);
				}
			}

			return success;
		}

		private HashSet<IPiece> ActivePieces {
			get {
				m_ActivePieces
					= m_ActivePieces ?? new HashSet<IPiece> ();

				return m_ActivePieces;
			}
		}

		private PieceInventory Inventory {
			get {
				m_Inventory
					= m_Inventory 
					?? GetComponentInChildren<PieceInventory> ();

				return m_Inventory;
			}
		}

		private void OnDestroy ()
		{
			OnDestroy (this);
		}
	}
}
