/*
 * Gives MoveableAnchor what it needs from this dock's transform, namely position, world rotation,
 * local scale and conversions between local and world points, and raises OnDidUpdate whenever
 * UpdateDock is called.
 */
using System;

using UnityEngine;

namespace DravoVik.Rigs
{
    public class MoveableDock : MonoBehaviour, IDock
    {
        public event Action<IDock> OnDidUpdate;

        /// <summary>
        /// The Vector3 result is cut down to x and y, and the point passed in is read with a z of
        /// 0.
        /// </summary>
        public Vector2 TransformPoint(Vector2 point)
        {
            return Transform.TransformPoint(point);
        }

        public Vector2 InverseTransformPoint(Vector2 point)
        {
            return Transform.InverseTransformPoint(point);
        }

        /// <summary>
        /// Anchors follow only when this is called; nothing in this class calls it by itself.
        /// </summary>
        public void UpdateDock()
        {
            NotifyDidUpdate();
        }

        public Vector2 Position
        {
            get
            {
                return Transform.position;
            }
        }

        public Quaternion Rotation
        {
            get
            {
                return Transform.rotation;
            }
        }

        /// <summary>
        /// This is local scale, so scaling from parents is not included. MoveableAnchor compares it
        /// with a snapshot of the same value.
        /// </summary>
        public Vector2 Scale
        {
            get
            {
                return Transform.localScale;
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
    }
}
