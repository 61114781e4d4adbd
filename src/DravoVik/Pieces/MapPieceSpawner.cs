/*
 * Turns a source piece into its mapped output piece, using a PieceSKUMap found among the children.
 * Single-output mappings are fetched straight from PieceManager. Multi-output mappings go to a
 * ListPieceSpawner on the same object, which picks a random SKU from the mapping's list.
 */
using UnityEngine;

namespace DravoVik.Pieces
{
    public class MapPieceSpawner : MonoBehaviour
    {
        #region Private Member Data

        private PieceSKUMap m_Map;
        private ListPieceSpawner m_Spawner;

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns null when source.SKU has no mapping, so the caller chooses the fallback.
        /// </summary>
        public IPiece Spawn(IPiece source)
        {
            IPiece piece = null;
            PieceSKUMapping mapping = Map.GetMapping(source.SKU);
            if (mapping)
            {
                if (mapping.HasMultipleOutput)
                {
                    // The shared helper spawner is repointed at this mapping's list on every call,
                    // so its list is always that of the last multi-output mapping used.
                    Spawner.SKUList = mapping.OutputList;
                    piece = Spawner.SpawnRandomPiece();
                }
                else
                    piece = PieceManager.Instance.GetPiece(mapping.OutputSKU);
            }
            return piece;
        }

        public bool IsMapped(IPiece source)
        {
            return (source != null) && Map.GetMapping(source.SKU);
        }

        #endregion

        #region Private Properties

        private PieceSKUMap Map
        {
            get
            {
                m_Map = m_Map ?? GetComponentInChildren<PieceSKUMap>();
                return m_Map;
            }
        }

        private ListPieceSpawner Spawner
        {
            get
            {
                // The helper component is added to this object on first use rather than looked up,
                // and then kept.
                m_Spawner = m_Spawner ?? gameObject.AddComponent<ListPieceSpawner>();
                return m_Spawner;
            }
        }

        #endregion
    }
}
