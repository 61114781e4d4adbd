/*
 * Forwards each eat notification to the PoopDriver among this object's children, which is looked
 * up on first use and then reused.
 */
using DravoVik.Eating;
using UnityEngine;

namespace DravoVik.Pooping
{
    public class PoopingEatObserver : MonoBehaviour, IEatObserver
    {
        #region Private Member Data

        private PoopDriver m_PoopDriver;

        #endregion

        #region IEatObserver Implementation

        public void OnDidEat(IEater eater, IEdible edible)
        {
            this.PoopDriver.OnDidEat(eater, edible);
        }

        #endregion

        #region Private Properties

        private PoopDriver PoopDriver
        {
            get
            {
                m_PoopDriver = m_PoopDriver ?? GetComponentInChildren<PoopDriver>();
                return m_PoopDriver;
            }
        }

        #endregion
    }
}
