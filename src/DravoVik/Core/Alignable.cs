/*
 * Moves a piece so that one of its anchors lands on a given point, by shifting its Moveable by the
 * gap between that anchor and the point. Anchors are looked up by their exact component type from
 * a table built from child objects on first use. Listeners get OnWillAlign before the move and
 * OnDidAlign after it, both with the same anchor and target point.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DravoVik.Core
{
    public class Alignable : MonoBehaviour
    {
        [SerializeField]
        private Moveable m_Moveable;
        /// <summary>
        /// Stays null until the Anchors property first runs; read it only through that property.
        /// </summary>
        private Dictionary<Type, AlignableAnchor> m_Anchors;

        public event Action<Alignable, AlignableAnchor, Vector2> OnWillAlign;
        public event Action<Alignable, AlignableAnchor, Vector2> OnDidAlign;

        public void AlignAnchorWithPoint(AlignableAnchor anchor, Vector2 point)
        {
            // Unity's bool conversion also treats destroyed objects as missing; in that case
            // nothing moves and neither event is raised.
            if (!anchor || !Moveable)
            {
                return;
            }

            NotifyWillAlign(anchor, point);
            // Example: Moveable at (5,0), anchor at (6,1), point (10,10) gives an offset of (4,9),
            // so the Moveable goes to (9,9).
            Moveable.Position = Moveable.Position + (point - anchor.Position);
            NotifyDidAlign(anchor, point);
        }

        public T GetAnchor<T>() where T : AlignableAnchor
            => HasAnchor<T>() ? Anchors[typeof(T)] as T : null;
        public AlignableAnchor GetAnchor(Type anchorType)
            => HasAnchor(anchorType) ? Anchors[anchorType] : null;
        public bool HasAnchor<T>() where T : AlignableAnchor
            => HasAnchor(typeof(T));
        public bool HasAnchor(Type anchorType)
            => anchorType != null && Anchors.ContainsKey(anchorType);

        public Moveable Moveable
        {
            get
            {
                // Cached after the first call, which searches this object and then its parents.
                m_Moveable = m_Moveable ?? GetComponentInParent<Moveable>();
                return m_Moveable;
            }
        }

        private Dictionary<Type, AlignableAnchor> Anchors
        {
            get
            {
                if (m_Anchors == null)
                {
                    m_Anchors = new Dictionary<Type, AlignableAnchor>();
                    // Built once on first use and keyed by exact type. Two anchors of one type
                    // make Add throw, and anchors added later are never seen. The anchors of a
                    // piece riding on this one are that piece's own.
                    foreach (var anchor in GetComponentsInChildren<AlignableAnchor>(true))
                    {
                        if (anchor.GetComponentInParent<Alignable>(true) == this)
                        {
                            m_Anchors.Add(anchor.GetType(), anchor);
                        }
                    }
                }
                return m_Anchors;
            }
        }

        private void NotifyWillAlign(AlignableAnchor anchor, Vector2 point)
        {
            if (OnWillAlign != null)
            {
                OnWillAlign(this, anchor, point);
            }
        }

        private void NotifyDidAlign(AlignableAnchor anchor, Vector2 point)
        {
            if (OnDidAlign != null)
            {
                OnDidAlign(this, anchor, point);
            }
        }
    }
}
