/*
 * Copies a PartDock's local scale onto this transform each time the dock raises OnDidUpdate, and
 * holds that subscription only while the component is enabled and active.
 */
using System;

using UnityEngine;

namespace DravoVik.Rigs
{
    [Obsolete("Use MoveableDock/MoveableAnchor instead")]
    public class ScaleWithDock : MonoBehaviour
    {
        public PartDock Dock
        {
            get
            {
                return m_Dock;
            }
            set
            {
                UnsubscribeFromDock(m_Dock);
                m_Dock = value;
                // When the component is disabled or inactive, OnEnable subscribes the new dock
                // later.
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

        private void OnDockUpdate(IDock dock)
        {
            // Local scale is copied as it is, so any difference in parent scale between the two
            // objects is not made up for.
            Transform.localScale = dock.Transform.localScale;
        }

        private void SubscribeToDock(IDock dock)
        {
            // Removing the handler first keeps a repeated subscribe from attaching it twice.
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
