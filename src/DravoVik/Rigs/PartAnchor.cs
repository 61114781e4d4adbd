/*
 * Keeps a Moveable at a fixed offset in the local space of any MonoBehaviour that implements
 * IDock. The offset is taken on enable or when the dock changes, and it is reapplied each time the
 * dock raises OnDidUpdate. Only position is followed.
 */
using System;

using DravoVik.Core;
using DravoVik.Utils.PropertyAttributes;

using UnityEngine;

namespace DravoVik.Rigs
{
    [Obsolete("Use MoveableAnchor instead")]
    [RequireComponent(typeof(Moveable))]
    public class PartAnchor : MonoBehaviour, IMoveable, IAnchor
    {
        public event Action<IAnchor> OnDidApplyAnchor;

        public void ApplyAnchor()
        {
            if (Dock != null)
            {
                // The velocity covers the whole gap, so the Moveable lands exactly on the anchored
                // point.
                Moveable.Velocity = (Vector2)Dock.Transform.TransformPoint(AnchorPoint) - Moveable.Position;
                Moveable.ApplyVelocity();
            }

            if (OnDidApplyAnchor != null)
            {
                OnDidApplyAnchor(this);
            }
        }

        /// <summary>
        /// This takes the current position, in the dock's local space, as the new offset to hold.
        /// </summary>
        public void RefreshAnchorPoint()
        {
            if (Dock != null)
            {
                AnchorPoint = Dock.Transform.InverseTransformPoint(Moveable.Position);
            }
        }

        public Vector2 AnchorPoint { get; set; }

        public IDock Dock
        {
            get
            {
                // This yields null when the serialized behaviour does not implement IDock.
                return m_Dock as IDock;
            }
            set
            {
                // An IDock that is not a MonoBehaviour becomes null here.
                MonoBehaviour dock = value as MonoBehaviour;
                // only swap out if the dock is actually different
                // this is to prevent accidental resetting of the anchor
                if (m_Dock != dock)
                {
                    UnsubscribeFromDock(m_Dock as IDock);
                    m_Dock = dock;
                    if (enabled && gameObject.activeInHierarchy)
                    {
                        // The offset is measured against the new dock before subscribing, so the
                        // first update does not pull the Moveable back toward the old dock's
                        // offset.
                        RefreshAnchorPoint();
                        SubscribeToDock(m_Dock as IDock);
                    }
                }
            }
        }

        public Moveable Moveable
        {
            get
            {
                m_Moveable = m_Moveable ?? GetComponent<Moveable>();
                return m_Moveable;
            }
        }

        private void OnEnable()
        {
            RefreshAnchorPoint();
            SubscribeToDock(Dock);
        }

        private void OnDisable()
        {
            UnsubscribeFromDock(Dock);
        }

        private void OnDockUpdate(IDock dock)
        {
            ApplyAnchor();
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

        [Implements(typeof(MonoBehaviour), typeof(IDock))]
        [SerializeField]
        private MonoBehaviour m_Dock;

        private Moveable m_Moveable;
    }
}
