/*
 * Holds the stock of pieces for the SKUs of the pieces beneath it, with one PiecePool per distinct
 * SKU and a single Supply count shared across all of them. GetPiece takes a piece from the
 * matching pool and lowers the supply; StashPiece detaches the piece from its socket, returns it
 * to the pool and raises the supply. Pools are built on first access to Pools, and OnSupplyUpdate
 * reports each real change to Supply.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DravoVik.Pieces
{
	public class PieceInventoryEntry : MonoBehaviour 
	{
		public Action<int> OnSupplyUpdate;

		[SerializeField, Range (0, 50)]
		private int m_Supply = 1;

		private Dictionary<string, PiecePool> m_Pools;

		public IPiece GetPiece (string sku)
		{
			IPiece piece = null;

			// With no supply left this returns null without touching any pool.
			if (this.Supply > 0)
			{
				if (Pools.ContainsKey (sku))
				{
					piece = Pools [sku].Depool ();
					this.Supply--;
				}

				else
				{
					Debug.LogWarningFormat (this, "No PiecePool found for SKU {0}", sku);
				}
			}

			return piece;
		}

		public bool StashPiece (IPiece piece)
		{
			if (piece != null && Pools.ContainsKey(piece.SKU))
			{
				DetachPiece (piece);
				Pools [piece.SKU].Pool (piece);
				this.Supply++;

				return true;
			}

			Debug.LogWarningFormat (this, "No PiecePool found for SKU {0}", piece.SKU);

			return false;
		}
										 

		public Dictionary<string, PiecePool> Pools {
			get {
				m_Pools = m_Pools ?? CreatePools ();
				return m_Pools;
			}
		}

		public int Supply {
			get {
				return m_Supply;
			}

			// Clamped at zero, and the event fires only on change; for example, from 0 a value of
			// -1 stays 0 and raises nothing.
			private set {
				int previousSupply = m_Supply;
				m_Supply = Mathf.Max (0, value);

				if (null != OnSupplyUpdate && m_Supply != previousSupply)
				{
					OnSupplyUpdate (m_Supply);
				}
			}
		}

		public Transform Transform {
			get {
				return transform;
			}
		}

		/// <summary>
		/// A piece with an empty SKU, or a second piece with an SKU already seen, gets no pool and
		/// is only reported.
		/// </summary>
		private Dictionary<string, PiecePool> CreatePools ()
		{
			Dictionary<string, PiecePool> pools = new Dictionary<string, PiecePool> ();

			foreach (IPiece piece in GetComponentsInChildren<IPiece> ())
			{
				if (piece.SKU.Length == 0)
				{
					Debug.LogWarningFormat (piece as UnityEngine.Object, "No SKU found on {0}", piece);
				}

				else if (pools.ContainsKey(piece.SKU))
				{
					Debug.LogWarningFormat (this, "{0} already contains Piece with SKU {1}", this, piece.SKU);
				}

				else
				{
					pools.Add (piece.SKU, CreatePool (piece));
				}
			}

			return pools;
		}

		/// <summary>
		/// The pool object is inactive, so the source piece moved under it is inactive too. With a
		/// supply of 1 the source itself becomes the one piece in the container; with any other
		/// supply the container starts empty and copies are cloned from the source on demand.
		/// </summary>
		private PiecePool CreatePool (IPiece piece)
		{
			string name = string.Format ("{0}Pool", piece.Moveable.name);

			PiecePool pool
				= new GameObject (name).AddComponent<PiecePool> ();

			pool.Transform.SetParent (this.Transform);
			pool.gameObject.SetActive (false);
			pool.Initialize (piece, this.Supply == 1);

			return pool;
		}


		/// <summary>
		/// A piece with no socket is pooled as is.
		/// </summary>
		private void DetachPiece (IPiece piece)
		{
			if (piece.Socketable.Socket)
			{
				piece.Socketable.Socket.Detach (piece);
			}
		}

	}
}
