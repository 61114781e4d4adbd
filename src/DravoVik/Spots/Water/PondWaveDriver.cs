/*
 * Registers with SpotManager while enabled. On each UpdateDriver it advances every PondWave among
 * its children, found once on first use, so waves added later are not picked up.
 */
using UnityEngine;

namespace DravoVik.Spots.Water {
    public class PondWaveDriver: MonoBehaviour, ISpotDriver {
        private PondWave[] m_Waves = default(PondWave[]);

        public void UpdateDriver() {
            UpdateWaves();
        }

        public int DriverPriority {
            get {
                return 0;
            }
        }

        private PondWave[] Waves {
            get {
                m_Waves = m_Waves ?? GetComponentsInChildren<PondWave>();

                return m_Waves;
            }
        }

        private void OnEnable() {
            SpotManager.Instance.AddDriver(this);
        }

        private void OnDisable() {
            SpotManager.Instance.RemoveDriver(this);
        }

        private void UpdateWaves() {
            foreach (PondWave wave in Waves) {
                wave.UpdateWave();
            }
        }
    }
}
