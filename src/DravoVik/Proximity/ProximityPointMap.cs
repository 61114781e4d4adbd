/*
 * Keeps a collection of points ordered by the x coordinate of their map position and answers range
 * queries over that order. AddPoint and UpdatePoint only put points into an unsorted dirty set,
 * and the sorting work waits until GetPoints merges every dirty point into the sorted set. A point
 * lives in at most one of the two collections. Both collections are created on first access, so
 * the component needs no setup call.
 */
using DravoVik.Utils.Collections;

using System.Collections.Generic;

using UnityEngine;

namespace DravoVik.Proximity
{
    public class ProximityPointMap<T> : MonoBehaviour where T : IProximityPoint
    {
        /// <summary>
        /// The Contains check covers both collections, so a point that is already queued or already
        /// sorted is not added a second time.
        /// </summary>
        public void AddPoint(T point)
        {
            if (!Contains(point))
            {
                DirtyPoints.Add(point);
            }
        }

        public bool Contains(T point)
        {
            return DirtyPoints.Contains(point) || Points.Contains(point);
        }

        public List<T> GetPoints(T min, T max)
        {
            // Dirty points are merged first so the query also sees points added or moved since the
            // last call; after the merge the dirty set is empty.
            foreach (T item in DirtyPoints)
            {
                Points.Add(item);
            }
            DirtyPoints.Clear();
            int fromIndex = Points.GetInsertionIndex(min);
            int toIndex = Points.GetInsertionIndex(max);
            // The slice starts at min's insertion index and takes toIndex - fromIndex items, so
            // min is expected not to sort after max, otherwise the count passed to GetRange is
            // negative.
            List<T> points = Points.Contents.GetRange(fromIndex, toIndex - fromIndex);
            return points;
        }

        public void RemovePoint(T point)
        {
            Points.Remove(point);
            DirtyPoints.Remove(point);
        }

        /// <summary>
        /// Only a point already in the sorted set is taken out and queued, so the next GetPoints
        /// inserts it at its new place; a point still in the dirty set needs nothing.
        /// </summary>
        public void UpdatePoint(T point)
        {
            if (Points.Contains(point))
            {
                Points.Remove(point);
                DirtyPoints.Add(point);
            }
        }

        protected virtual int Compare(T x, T y)
        {
            float offset = GetMapPosition(x).x - GetMapPosition(y).x;
            // Any nonzero gap is rounded to -1 or 1 and a zero gap gives 0. For example, offsets
            // of -2.5 and -0.3 both give -1, 0.3 gives 1, and 0 gives Ceil(0) = 0, which cancels
            // the sign.
            float direction = Mathf.Sign(offset) * Mathf.Ceil(Mathf.Clamp01(Mathf.Abs(offset)));
            return (int)direction;
        }

        /// <summary>
        /// Only the x component of this position is used for ordering; subclasses can override it
        /// to map points differently.
        /// </summary>
        protected virtual Vector2 GetMapPosition(T point)
        {
            return point.Position;
        }

        private HashSet<T> DirtyPoints
        {
            get
            {
                m_DirtyPoints = m_DirtyPoints ?? new HashSet<T>();
                return m_DirtyPoints;
            }
        }

        private DravoVik.Utils.Collections.SortedSet<T> Points
        {
            get
            {
                // The comparer is bound to the virtual Compare, so an override changes the sort
                // order as soon as the set is first created.
                m_Points = m_Points ?? new DravoVik.Utils.Collections.SortedSet<T>(Compare);
                return m_Points;
            }
        }

        private HashSet<T> m_DirtyPoints;

        private DravoVik.Utils.Collections.SortedSet<T> m_Points;
    }
}
