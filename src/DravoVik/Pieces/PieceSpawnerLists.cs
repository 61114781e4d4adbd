/*
 * Chooses which of two ListPieceSpawners supplies the next piece, drawing in order or at random
 * according to Mode. Each regular spawn lowers SpawnsUntilSpecial, which starts at the rarity
 * value. Once it reaches zero, the special spawner is tried first with the regular one as
 * fallback, and a special spawn restarts the count.
 */
using DravoVik.Utils.PropertyAttributes;
using System;
using UnityEngine;

namespace DravoVik.Pieces
{
    public class PieceSpawnerLists : MonoBehaviour
    {
        public enum Modes
        {
            Cycle,
            Random
        }

        #region Private Member Data

        [SerializeField]
        public Modes Mode;
        [SerializeField]
        private ListPieceSpawner m_RegularSpawner;
        [SerializeField]
        private ListPieceSpawner m_SpecialSpawner;
        [Range(1, 100)]
        [SerializeField]
        private int m_SpecialRarity;

        #endregion

        #region Public Methods

        /// <summary>
        /// With rarity 3, three regular spawns bring the count to 0, so the fourth call tries the
        /// special spawner. If that returns null, the regular piece is used and the count drops to
        /// -1, which keeps special first in line.
        /// </summary>
        public IPiece Spawn()
        {
            IPiece piece = null;
            foreach (ListPieceSpawner spawner in GetSpawnerList())
            {
                switch (Mode)
                {
                    case Modes.Cycle:
                        piece = spawner.SpawnNextPiece();
                        break;
                    case Modes.Random:
                        piece = spawner.SpawnRandomPiece();
                        break;
                }
                if (piece != null)
                {
                    // Only a non-null piece updates the count, so a call where every spawner fails
                    // leaves it unchanged.
                    UpdateSpawnCount(spawner == m_SpecialSpawner);
                    break;
                }
            }
            return piece;
        }

        #endregion

        #region Private Properties

        private int SpawnsUntilSpecial
        {
            get;
            set;
        }

        #endregion

        #region Event Handlers

        private void Awake()
        {
            ResetSpawnCount();
        }

        #endregion

        #region Private Methods

        private void ResetSpawnCount()
        {
            SpawnsUntilSpecial = m_SpecialRarity;
        }

        private void UpdateSpawnCount(bool didSpawnSpecial)
        {
            if (didSpawnSpecial)
                ResetSpawnCount();
            else
                --SpawnsUntilSpecial;
        }

        private ListPieceSpawner[] GetSpawnerList()
        {
            return (SpawnsUntilSpecial > 0) ?
                new ListPieceSpawner[] { m_RegularSpawner } :
                new ListPieceSpawner[] { m_SpecialSpawner, m_RegularSpawner };
        }

        #endregion
    }
}
