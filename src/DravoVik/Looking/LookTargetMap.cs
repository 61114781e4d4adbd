using System.Collections.Generic;
using DravoVik.Proximity;
using UnityEngine;

namespace DravoVik.Looking
{
    /// <summary>
    /// Queries look targets inside a box by passing two placeholder points as the
    /// bounds to GetPoints.
    /// </summary>
    public class LookTargetMap : ProximityPointMap <ILookTarget>
    {
        /// <summary>
        /// A placeholder that only carries a position; it is never active.
        /// </summary>
        class RangeMarker : ILookTarget
        {
            public bool IsActive {
                get {
                    return false;
                }
            }

            public Vector2 Position { get; set; }
        }

        private RangeMarker m_RangeMin;

        private RangeMarker m_RangeMax;

        private RangeMarker RangeMin
        {
            get {
                m_RangeMin = m_RangeMin ?? new RangeMarker();
                return m_RangeMin;
            }
        }

        private RangeMarker RangeMax
        {
            get {
                m_RangeMax = m_RangeMax ?? new RangeMarker();
                return m_RangeMax;
            }
        }

        /// <summary>
        /// Returns a new list. Not reentrant: both markers are shared.
        /// </summary>
        public List<ILookTarget> GetTargets (Vector2 min, Vector2 max) {
            RangeMin.Position = min;
            RangeMax.Position = max;
            return GetPoints (RangeMin, RangeMax);
        }
    }
}
