/*
 * Hands out pieces from an assigned PieceSKUList, taking either the list's next entry or a random
 * one and asking PieceManager for an instance of that SKU. If the chosen SKU yields no piece,
 * later entries are tried in list order until one works or the attempts run out. A missing list
 * logs a warning and yields null.
 */
using DravoVik.Utils.PropertyAttributes;
using System;
using UnityEngine;

namespace DravoVik.Pieces
{
    public class ListPieceSpawner : MonoBehaviour
    {
        #region Private Member Data

        [SerializeField]
        private PieceSKUList m_SKUList;

        #endregion

        #region Public Methods

        public IPiece SpawnNextPiece()
        {
            if (!SKUList)
            {
                WarnSKUListMissing();
                return null;
            }

            return FindValidPiece(SKUList, SKUList.GetNext());
        }

        public IPiece SpawnRandomPiece()
        {
            if (!SKUList)
            {
                WarnSKUListMissing();
                return null;
            }

            return FindValidPiece(SKUList, SKUList.GetRandom());
        }

        #endregion

        #region Public Properties

        public PieceSKUList SKUList
        {
            get { return m_SKUList; }
            set { m_SKUList = value; }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Makes at most list.Count GetPiece calls. With Count 3, the given SKU is tried first,
        /// then up to two more from GetNext. The pre-increment ends the loop once tries reaches
        /// Count. Random picks also fall back through GetNext.
        /// </summary>
        private IPiece FindValidPiece(PieceSKUList list, string sku)
        {
            int tries = 0;
            IPiece piece = PieceManager.Instance.GetPiece(sku);
            while ((piece == null) && (++tries < list.Count))
            {
                sku = list.GetNext();
                piece = PieceManager.Instance.GetPiece(sku);
            }
            return piece;
        }

        private void WarnSKUListMissing()
        {
            Debug.LogWarningFormat(this, "No PieceSKUList provided for PieceSpawner {0}", this);
        }

        #endregion
    }
}
