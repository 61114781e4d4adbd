/*
 * Lets anchors follow a Bezier curve. It gives out points on the curve from its BezierRenderer and
 * raises OnDidUpdate whenever UpdateDock is called.
 */
using System;

using DravoVik.Bezier;

using UnityEngine;

namespace DravoVik.Rigs
{
    public class BezierDock : MonoBehaviour, IDock
    {
        public event Action<IDock> OnDidUpdate;

        /// <summary>
        /// The point is in the renderer's curve space; BezierAnchor converts it to world space with
        /// this dock's transform.
        /// </summary>
        public Vector2 GetBezierPoint(float progress)
        {
            return BezierRenderer.PointAt(progress);
        }

        /// <summary>
        /// Subscribed anchors react only when this is called; nothing in this class calls it by
        /// itself.
        /// </summary>
        public void UpdateDock()
        {
            NotifyDidUpdate();
        }

        public BezierRenderer BezierRenderer
        {
            get
            {
                return m_BezierRenderer;
            }
        }

        public Vector2 Position
        {
            get
            {
                return Transform.position;
            }
        }

        public Transform Transform
        {
            get
            {
                return transform;
            }
        }

        private void NotifyDidUpdate()
        {
            if (OnDidUpdate != null)
            {
                OnDidUpdate(this);
            }
        }

        [SerializeField]
        private BezierRenderer m_BezierRenderer;
    }
}
