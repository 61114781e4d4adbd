/*
 * Adds to a proximity point map of eaters a box query that takes plain vectors instead of map
 * points.
 */
using System.Collections.Generic;
using DravoVik.Proximity;
using UnityEngine;

namespace DravoVik.Eating
{
    /// <summary>
    /// Queries eaters inside a box by passing two placeholder points as the bounds to
    /// GetPoints.
    /// </summary>
    public class EaterMap : ProximityPointMap <IEater>
    {
        /// <summary>
        /// An eater with no layers and an empty Eat that holds only a Position, so a vector can be
        /// passed where GetPoints takes points.
        /// </summary>
        class RangeMarker : IEater, IProximityPoint
        {
            public TalsaVio.Depth.Layer MouthLayer {
                get {
                    return null;
                }
            }

            public TalsaVio.Depth.Layer SplatLayer {
                get {
                    return null;
                }
            }

            public Vector2 Position { get; set; }

            public void Eat(IEdible edible)
            {
            }
        }

        private RangeMarker m_RangeMin;

        private RangeMarker m_RangeMax;

        private RangeMarker RangeMin
        {
            get {
                // Created on first use and reused by every query afterwards.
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

        public List<IEater> GetEaters (Vector2 min, Vector2 max) {
            // Both markers are shared, so their positions stay those of the latest call.
            RangeMin.Position = min;
            RangeMax.Position = max;
            return GetPoints (RangeMin, RangeMax);
        }
    }
}
