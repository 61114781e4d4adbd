/*
 * Passes Activate, Deactivate and UpdateBehaviour on to each behaviour in the serialized array, in
 * array order, so several rig behaviours can act as one.
 */
using UnityEngine;

namespace DravoVik.Rigs.Behaviours
{
    public class CompoundBehaviour : MonoBehaviour, IRigBehaviour
    {
        /// <summary>
        /// This method is virtual, so a subclass can add its own work and still call base to reach
        /// the children.
        /// </summary>
        public virtual void Activate()
        {
            foreach (MonoBehaviour behaviour in Behaviours)
            {
                // Entries that do not implement IRigBehaviour are skipped, and so are null
                // entries, because `is` is false for null.
                if (behaviour is IRigBehaviour)
                {
                    (behaviour as IRigBehaviour).Activate();
                }
            }
        }

        public virtual void Deactivate()
        {
            foreach (MonoBehaviour behaviour in Behaviours)
            {
                if (behaviour is IRigBehaviour)
                {
                    (behaviour as IRigBehaviour).Deactivate();
                }
            }
        }

        public virtual void UpdateBehaviour()
        {
            foreach (MonoBehaviour behaviour in Behaviours)
            {
                if (behaviour is IRigBehaviour)
                {
                    (behaviour as IRigBehaviour).UpdateBehaviour();
                }
            }
        }

        private MonoBehaviour[] Behaviours
        {
            get
            {
                return m_Behaviours;
            }
        }

        [SerializeField]
        private MonoBehaviour[] m_Behaviours;
    }
}
