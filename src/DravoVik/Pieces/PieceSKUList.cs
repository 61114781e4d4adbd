using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace DravoVik.Pieces
{
	public class PieceSKUList : MonoBehaviour
	{
		private int m_CurrentIndex;
		private List<SerializedPieceSKU> m_SKUList;

		/// <summary>
		/// Returns the number of SKUs in this list.
		/// </summary>
		public int Count { get { return SKUList.Count; } }
		
		/// <summary>
		/// The current index, looping back to 0 when it reaches Mathf.Max(1, number of records present).
		/// </summary>
		private int CurrentIndex
		{
			get { return m_CurrentIndex; }
			// Max(1, Count) avoids dividing by zero when empty.
			set { m_CurrentIndex = value % Mathf.Max(1, Count); }
		}

		/// <summary>
		/// If true, the list is empty and cannot return a value.
		/// </summary>
		private bool IsEmpty { get { return Count == 0; } }

		/// <summary>
		/// Returns the list of all SKUs.
		/// </summary>
		private List<SerializedPieceSKU> SKUList
		{
			get
			{
				// Children are collected once on first access; ones added later are not seen.
				m_SKUList = m_SKUList ?? new List<SerializedPieceSKU>(GetComponentsInChildren<SerializedPieceSKU>());
				return m_SKUList;
			}
		}

		private void Awake()
		{
			// Starting at the last index makes the first GetNext return element 0; with 3 SKUs,
			// index 2 becomes 3 % 3 = 0.
			CurrentIndex = SKUList.Count - 1;
		}

		/// <summary>
		/// Returns true if the SKU is present in this list.
		/// </summary>
		public bool Contains(string sku)
		{
			foreach (SerializedPieceSKU record in SKUList)
			{
				if (record.SKU == sku)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Gets an array of all possible SKUs.
		/// </summary>
		public string[] GetAll()
		{
			int index = 0;
			string[] results = new string[SKUList.Count];

			foreach (SerializedPieceSKU record in SKUList)
			{
				results[index] = record.SKU;
				index++;
			}

			return results;
		}

		/// <summary>
		/// Returns the next SKU in the list.
		/// </summary>
		public string GetNext()
		{
			if (IsEmpty)
			{
				return null;
			}

			CurrentIndex++;

			return SKUList[CurrentIndex].SKU;
		}

		/// <summary>
		/// Returns a random SKU from the list.
		/// </summary>
		public string GetRandom()
		{
			if (IsEmpty)
			{
				return null;
			}
			
			// Random.Range excludes its upper bound, so this advances by 1 to Count-1 and never
			// returns the previous SKU when there are two or more.
			CurrentIndex += Random.Range(1, SKUList.Count);

			return SKUList[CurrentIndex].SKU;
		}
		
	}
}
