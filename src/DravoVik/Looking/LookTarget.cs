using DravoVik.Core;
using UnityEngine;

namespace DravoVik.Looking
{
    /// <summary>
    /// Something characters look at, such as a piece. While enabled it keeps itself in the nearest
    /// LookTargetMap above it, re-sorted whenever its Moveable moves.
    /// </summary>
    public class LookTarget :
        MonoBehaviour,
        ILookTarget
    {
        [SerializeField]
        private Moveable m_Moveable;

        private LookTargetMap m_Map;

        //
        // ILookTarget
        //

        public Vector2 Position
        {
            get
            {
                return transform.position;
            }
        }

        /// <summary>
        /// Shown and enabled.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return isActiveAndEnabled;
            }
        }

        //
        // Enablement
        //

        private void OnEnable()
        {
            SubscribeToMoveable(Moveable);
            // The map is read again on each enable, since the target may have moved under another
            // map while it was disabled.
            m_Map = GetComponentInParent<LookTargetMap>();

            if (m_Map)
            {
                m_Map.AddPoint(this);
            }
        }

        private void OnDisable()
        {
            UnsubscribeFromMoveable(Moveable);

            if (m_Map)
            {
                m_Map.RemovePoint(this);
            }

            m_Map = null;
        }

        //
        // Accessors
        //

        private Moveable Moveable
        {
            get
            {
                m_Moveable = m_Moveable ?? GetComponentInParent<Moveable>();
                return m_Moveable;
            }
        }

        //
        // Moving
        //

        private void OnMove(Moveable moveable, Vector2 delta)
        {
            if (m_Map)
            {
                m_Map.UpdatePoint(this);
            }
        }

        private void SubscribeToMoveable(Moveable moveable)
        {
            // Removing first keeps a repeat enable from adding the handler twice.
            UnsubscribeFromMoveable(moveable);

            if (moveable)
            {
                moveable.OnDidMove += OnMove;
            }
        }

        private void UnsubscribeFromMoveable(Moveable moveable)
        {
            if (moveable)
            {
                moveable.OnDidMove -= OnMove;
            }
        }
    }
}
