/*
 * Registers with SpotManager while enabled, and on each UpdateDriver call steps every PieceSpawner
 * found beneath it.
 */
using DravoVik.Spots;
using UnityEngine;

namespace DravoVik.Pieces
{
    public class PieceSpawnerDriver : MonoBehaviour, ISpotDriver
    {
        #region Private Member Data

        private PieceSpawner[] m_PieceSpawners;

        #endregion

        #region ISpotDriver Implementation

        public void UpdateDriver()
        {
            UpdatePieceSpawners();
        }

        public int DriverPriority
        {
            get { return 0; }
        }

        #endregion

        #region Private Properties

        private PieceSpawner[] PieceSpawners
        {
            get
            {
                // Child spawners are gathered once, on first access; spawners added later are not
                // stepped.
                m_PieceSpawners = m_PieceSpawners ?? GetComponentsInChildren<PieceSpawner>();
                return m_PieceSpawners;
            }
        }

        #endregion

        #region Event Handlers

        private void OnEnable()
        {
            SpotManager.Instance.AddDriver(this);
        }

        private void OnDisable()
        {
            SpotManager.Instance.RemoveDriver(this);
        }

        #endregion

        #region Private Methods

        private void UpdatePieceSpawners()
        {
            // Spawners are stepped one after another, in the order GetComponentsInChildren
            // returned them.
            foreach (PieceSpawner spawner in PieceSpawners)
                spawner.UpdateSpawner();
        }

        #endregion
    }
}
