/*
 * Copies the world rotation of a PartDock onto this transform each time the dock raises
 * OnDidUpdate, and holds that subscription only while the component is enabled and active.
 */
using System;

using UnityEngine;

namespace DravoVik.Rigs
{
    [Obsolete("Use MoveableDock/MoveableAnchor instead")]
    public class AlignWithDock : MonoBehaviour
    {
        public PartDock Dock
        {
            get
            {
                return m_Dock;
            }
            // The old dock is dropped before the swap. The new one is subscribed here only when
            // the component is live, because otherwise OnEnable subscribes it later.
            set
            {
                UnsubscribeFromDock(m_Dock);
                m_Dock = value;
                if (enabled && gameObject.activeInHierarchy)
                {
                    SubscribeToDock(m_Dock);
                }
            }
        }

        public Transform Transform
        {
            get
            {
                return transform;
            }
        }

        private void OnEnable()
        {
            SubscribeToDock(Dock);
        }

        private void OnDisable()
        {
            UnsubscribeFromDock(Dock);
        }

        /// <summary>
        /// The dock's rotation is copied as it is, with no offset kept from the moment of
        /// subscribing.
        /// </summary>
        private void OnDockUpdate(IDock dock)
        {
            Transform.rotation = dock.Transform.rotation;
        }

        private void SubscribeToDock(IDock dock)
        {
            // Removing the handler first keeps a repeated subscribe, such as the setter and then
            // OnEnable, from attaching it twice.
            UnsubscribeFromDock(dock);
            if (dock != null)
            {
                dock.OnDidUpdate += OnDockUpdate;
            }
        }

        private void UnsubscribeFromDock(IDock dock)
        {
            if (dock != null)
            {
                dock.OnDidUpdate -= OnDockUpdate;
            }
        }

        [SerializeField]
        private PartDock m_Dock;
    }
}
