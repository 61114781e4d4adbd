using UnityEngine;
using CalterelUtils;

namespace DravoVik.Effects.Rain {
    /// <summary>
    /// Object pool for raindrops
    /// </summary>
    public class RaindropPool : AbstractComponentPool<Raindrop> {

        /// <summary>Hides this object</summary>
        private void Start() {
            // Deactivating here also deactivates every child object of the pool.
            gameObject.SetActive(false);
        }
    }
}
