using UnityEngine;

namespace DravoVik.Eating
{
    /// <summary>
    /// Starts a splat burst on the child FoodSplatDriver whenever an eat
    /// happens.
    /// </summary>
    public class SplattingEatObserver : MonoBehaviour, IEatObserver {

        private FoodSplatDriver m_SplatLayer;

        public void OnDidEat(IEater eater, IEdible edible)
        {
            SplatLayer.CreateBurst(eater, edible);
        }

        private FoodSplatDriver SplatLayer
        {
            get {
                // Found on first use. The ?? operator skips Unity's destroyed-object check.
                m_SplatLayer = m_SplatLayer ?? GetComponentInChildren<FoodSplatDriver>();
                return m_SplatLayer;
            }
        }
    }
}
