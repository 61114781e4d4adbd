/*
 * Maps each SKU to the PieceInventoryEntry that stocks it and forwards requests to that entry. On
 * enable, each piece under Singles is first wrapped in its own new entry object, and then the
 * catalog is built from every entry under this object. The catalog is built once, so entries added
 * later are not listed. A null or unknown SKU makes GetPiece return null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DravoVik.Pieces
{
	public class PieceInventory : MonoBehaviour 
	{
		[SerializeField] private Transform m_Singles;

		private Dictionary<string, PieceInventoryEntry> m_Catalog;

		public IPiece GetPiece (string sku)
		{
			return 
				sku != null && Catalog.ContainsKey (sku)
				? Catalog [sku].GetPiece (sku)
				: null;
		}

		public bool StashPiece (IPiece piece)
		{
			if (piece != null && Catalog.ContainsKey(piece.SKU))
			{
				return Catalog [piece.SKU].StashPiece (piece);
			}

			Debug.LogWarningFormat (piece as Object, "No PieceInventoryEntry found for SKU {0}", piece.SKU);
			return false;
		}

		public Transform Singles {
			get {
				return m_Singles;
			}
		}

		/// <summary>
		/// Building on first access lets lookups work even when called before OnEnable.
		/// </summary>
		private Dictionary<string, PieceInventoryEntry> Catalog
		{
			get {
				InitCatalog ();
				return m_Catalog;
			}
		}

		/// <summary>
		/// Singles run first so their new entries already exist when the catalog searches for
		/// entries.
		/// </summary>
		private void OnEnable ()
		{
			InitSingles ();
			InitCatalog ();
		}

		private void InitSingles ()
		{
			if (m_Singles)
			{
				foreach(IPiece piece in m_Singles.GetComponentsInChildren<IPiece>())
				{
					InitSingle (piece);
				}
			}
		}
	
		/// <summary>
		/// The new entry object takes the piece's place in the hierarchy, and the piece moves under
		/// it with its local transform kept. A new entry starts with a supply of 1, so its pool
		/// puts this piece straight into the pool container.
		/// </summary>
		private void InitSingle (IPiece piece)
		{
			PieceInventoryEntry PieceInventoryEntry
				= new GameObject (piece.Socketable.name).AddComponent<PieceInventoryEntry> ();

			PieceInventoryEntry.Transform.parent
				= piece.Moveable.Transform.parent;

			piece.Moveable.Transform.SetParent (PieceInventoryEntry.Transform, false);
		}

		private void InitCatalog ()
		{
			if (null == m_Catalog) {
				m_Catalog = new Dictionary<string, PieceInventoryEntry> ();

				PieceInventoryEntry[] PieceInventoryEntries 
					= GetComponentsInChildren<PieceInventoryEntry> ();

				foreach (PieceInventoryEntry PieceInventoryEntry in PieceInventoryEntries)
				{
					// Each entry lists one key per distinct SKU among its pieces, as built by its
					// Pools.
					foreach (string sku in PieceInventoryEntry.Pools.Keys)
					{
						AddCatalogEntry (m_Catalog, sku, PieceInventoryEntry);
					}
				}
			}
		}


		/// <summary>
		/// On a duplicate SKU the first entry keeps it and the later one is only reported.
		/// </summary>
		private void AddCatalogEntry (Dictionary<string, PieceInventoryEntry> catalog, string key, PieceInventoryEntry value)
		{
			if (catalog.ContainsKey(key))
			{
				Debug.LogWarningFormat (value, "Inventory already contains PieceSKU {0}", key);
				return;
			}

			catalog.Add (key, value);
		}
	}
}
