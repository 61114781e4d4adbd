/*
 * Pins a Moveable to a point on a BezierDock's curve, chosen by CurveProgress, and can turn a
 * Rotatable to follow the curve's tangent. The anchor is reapplied each time the dock raises
 * OnDidUpdate, and that subscription is held only while the component is enabled. It also runs in
 * edit mode, so curve edits move the anchor in the editor.
 */
using System;

using DravoVik.Bezier;
using DravoVik.Core;

using UnityEngine;

namespace DravoVik.Rigs
{
    [RequireComponent(typeof(Moveable))]
    [ExecuteInEditMode]
    public class BezierAnchor : MonoBehaviour, IMoveable
    {
        public event Action<BezierAnchor> OnDidApplyAnchor;

        public void ApplyAnchor()
        {
            if (Dock)
            {
                // The curve point is treated as local to the dock and converted to world space
                // with the dock's transform.
                Vector2 anchorPoint = Dock.GetBezierPoint(CurveProgress);
                anchorPoint = Dock.transform.TransformPoint(anchorPoint);
                // The move goes through a velocity equal to the whole gap, so the Moveable lands
                // on the curve point through its own ApplyVelocity.
                Moveable.Velocity = anchorPoint - Moveable.Position;
                Moveable.ApplyVelocity();

                Vector2 tangent = Dock.BezierRenderer.TangentAt(CurveProgress);
                // Forcing the sign of x keeps the angle on one side, so the anchor does not flip
                // when the curve runs right to left. For example, a tangent of (-1,1) becomes
                // (1,1), giving 45 degrees, or stays (-1,1) when inverted, giving 135 degrees.
                if (m_InvertedRotation)
                {
                    tangent.x = -Mathf.Abs(tangent.x);
                }
                else
                {
                    tangent.x = Mathf.Abs(tangent.x);
                }

                if (Rotatable)
                {
                    float rotation = Mathf.Atan2(tangent.y, tangent.x) * RotationAmount * Mathf.Rad2Deg;
                    // The tangent's angle, scaled by RotationAmount. With an angle of -30 and a
                    // RotationAmount of 0.5, the rotation is -15.
                    Rotatable.GlobalDegrees = rotation;
                }
            }

            // The event fires even when there is no dock, so listeners hear about every call.
            if (OnDidApplyAnchor != null)
            {
                OnDidApplyAnchor(this);
            }
        }

        public Vector2 AnchorPoint { get; set; }

        public BezierDock Dock
        {
            get
            {
                return m_Dock;
            }
            set
            {
                // The old dock is dropped before the swap, so it no longer moves this anchor.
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

        public Moveable Moveable
        {
            get
            {
                // The component is looked up once and cached; RequireComponent ensures it is
                // present.
                m_Moveable = m_Moveable ?? GetComponent<Moveable>();
                return m_Moveable;
            }
        }

        public Rotatable Rotatable
        {
            get
            {
                m_Rotatable = m_Rotatable ?? GetComponent<Rotatable>();
                return m_Rotatable;
            }
        }

        public float CurveProgress
        {
            get
            {
                return m_CurveProgress;
            }
            set
            {
                m_CurveProgress = value;
            }
        }

        public float RotationAmount
        {
            get
            {
                return m_RotationAmount;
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
            ApplyAnchor();
        }

        private void SubscribeToDock(BezierDock dock)
        {
            // Removing the handler first keeps a repeated subscribe from attaching it twice.
            UnsubscribeFromDock(dock);
            if (dock)
            {
                dock.OnDidUpdate += OnDockUpdate;
            }
        }

        private void UnsubscribeFromDock(BezierDock dock)
        {
            if (dock)
            {
                dock.OnDidUpdate -= OnDockUpdate;
            }
        }

        [SerializeField]
        private BezierDock m_Dock;

        [SerializeField]
        [Range(0.0f, 1)]
        private float m_CurveProgress;

        [SerializeField]
        private bool m_InvertedRotation;

        /// <summary>
        /// A negative value turns the anchor against the tangent, and 0 gives a rotation of 0
        /// degrees.
        /// </summary>
        [SerializeField]
        [Range(-1, 1)]
        private float m_RotationAmount;

        private Moveable m_Moveable;

        private Rotatable m_Rotatable;
    }
}
