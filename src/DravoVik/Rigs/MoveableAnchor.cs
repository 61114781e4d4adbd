/*
 * Ties a Moveable to a MoveableDock. On enable it records its offset in the dock's local space,
 * its own rotation and scale, and the dock's rotation and scale. On each dock update it moves
 * toward the anchored point and blends in the dock's change in rotation and scale since that
 * snapshot. Three tracking factors, each from 0 to 1, set how strongly position, rotation and
 * scale follow the dock.
 */
using System;

using UnityEngine;

using DravoVik.Core;

namespace DravoVik.Rigs
{
    [RequireComponent(typeof(Moveable))]
    public class MoveableAnchor : MonoBehaviour, IAnchor
    {
        public event Action<IAnchor> OnDidApplyAnchor;

        /// <summary>
        /// Position is applied first, then rotation, then scale. The event fires even without a
        /// dock.
        /// </summary>
        public void ApplyAnchor()
        {
            if (Dock != null)
            {
                ApplyAnchorPoint();
                ApplyAnchorRotation();
                ApplyAnchorScale();
            }

            if (OnDidApplyAnchor != null)
            {
                OnDidApplyAnchor(this);
            }
        }

        /// <summary>
        /// The later rotation and scale changes are measured against this snapshot, and because
        /// OnEnable calls it, each re-enable sets a new base.
        /// </summary>
        public void ResetAnchor()
        {
            if (Dock != null)
            {
                AnchorPoint = m_Dock.InverseTransformPoint(Position);
                AnchorRotation = Rotation;
                AnchorScale = Scale;
                DockRotation = m_Dock.Rotation;
                DockScale = m_Dock.Scale;
            }
        }

        public Vector2 AnchorPoint { get; set; }

        public Quaternion AnchorRotation { get; set; }

        public Vector2 AnchorScale { get; set; }

        public IDock Dock
        {
            get
            {
                return m_Dock;
            }
            set
            {
                // Docks that are not MoveableDock become null here.
                MoveableDock dock = value as MoveableDock;
                // only swap out if the dock is actually different
                // this is to prevent accidental resetting of the anchor
                if (m_Dock != dock)
                {
                    bool isEnabled = enabled;
                    // Switching the component off and on runs OnDisable, which unsubscribes the
                    // old dock, and OnEnable, which takes a new snapshot against the new dock and
                    // subscribes to it. With no dock the component stays disabled.
                    enabled = false;
                    m_Dock = dock;
                    enabled = isEnabled && dock;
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

        public float PositionTracking
        {
            get
            {
                return m_PositionTracking;
            }
            set
            {
                m_PositionTracking = value;
            }
        }

        public float RotationTracking
        {
            get
            {
                return m_RotationTracking;
            }
            set
            {
                m_RotationTracking = value;
            }
        }

        public float ScaleTracking
        {
            get
            {
                return m_ScaleTracking;
            }
            set
            {
                m_ScaleTracking = value;
            }
        }

        private Quaternion DockRotation { get; set; }

        private Vector2 DockScale { get; set; }

        private Vector2 Position
        {
            get
            {
                return Moveable.Position;
            }
            set
            {
                // Setting the position moves by a velocity equal to the gap, so the Moveable's own
                // movement code performs the move.
                Moveable.Velocity = value - Position;
                Moveable.ApplyVelocity();
            }
        }

        private Quaternion Rotation
        {
            get
            {
                return Moveable.Transform.rotation;
            }
            set
            {
                Moveable.Transform.rotation = value;
            }
        }

        private Vector2 Scale
        {
            get
            {
                return Moveable.Transform.localScale;
            }
            set
            {
                // (Vector3)value has a z of 0, so adding Vector3.forward makes the local z scale
                // 1.
                Moveable.Transform.localScale = (Vector3)value + Vector3.forward;
            }
        }

        /// <summary>
        /// These are the defaults: position follows the dock fully, and rotation and scale do not
        /// follow at all.
        /// </summary>
        public void Reset()
        {
            m_PositionTracking = 1;
            m_RotationTracking = 0;
            m_ScaleTracking = 0;
        }

        private void OnEnable()
        {
            // The snapshot is taken before subscribing, so the first dock update already measures
            // against the current layout.
            ResetAnchor();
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

        private void ApplyAnchorPoint()
        {
            // Below 1, each update covers only part of the gap. For example, a gap of (4,0) with a
            // tracking of 0.25 moves by (1,0), so the anchor eases in over repeated updates.
            if (PositionTracking < 1)
            {
                Moveable.Velocity = (m_Dock.TransformPoint(AnchorPoint) - Moveable.Position) * PositionTracking;
                Moveable.ApplyVelocity();
            }
            else
            {
                Position = m_Dock.TransformPoint(AnchorPoint);
            }
        }

        private void ApplyAnchorRotation()
        {
            if (RotationTracking > 0)
            {
                // This is the dock's rotation since the snapshot, blended from no turn by
                // RotationTracking and applied on top of the snapshot rotation. For example, a
                // dock that turned 90 degrees with a tracking of 0.5 adds 45 degrees.
                Quaternion rotation = Quaternion.Inverse(DockRotation) * m_Dock.Rotation;
                Rotation = AnchorRotation * Quaternion.Lerp(Quaternion.identity, rotation, RotationTracking);
            }
        }

        private void ApplyAnchorScale()
        {
            if (ScaleTracking > 0)
            {
                // This is the dock's scale ratio to the snapshot. For example, a snapshot of (2,2)
                // and a current scale of (3,1) give (1.5,0.5), a tracking of 0.5 turns that into
                // (1.25,0.75), and the result multiplies AnchorScale. A zero component in the
                // snapshot gives a non-finite ratio.
                Vector2 dockScale = Vector2.one;
                dockScale.x = m_Dock.Scale.x / DockScale.x;
                dockScale.y = m_Dock.Scale.y / DockScale.y;

                Vector2 newScale = Vector2.Lerp(Vector2.one, dockScale, ScaleTracking);

                Scale = Vector2.Scale(AnchorScale, newScale);
            }
        }

        [SerializeField]
        private MoveableDock m_Dock;

        [Range(0, 1)]
        [SerializeField]
        private float m_PositionTracking;

        [Range(0, 1)]
        [SerializeField]
        private float m_RotationTracking;

        [Range(0, 1)]
        [SerializeField]
        private float m_ScaleTracking;

        private Moveable m_Moveable;
    }
}
