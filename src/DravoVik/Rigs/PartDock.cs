/*
 * Raises OnDidUpdate whenever UpdateDock is called and converts points to and from its local
 * space. PartAnchor, AlignWithDock and ScaleWithDock react to these updates.
 */
using System;

using UnityEngine;

namespace DravoVik.Rigs
{
    [Obsolete("Use MoveableDock instead")]
    public class PartDock : MonoBehaviour, IDock
    {
        public event Action<IDock> OnDidUpdate;

        /// <summary>
        /// The Vector3 result is cut down to x and y.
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
        /// Subscribers follow only when this is called; nothing in this class calls it by itself.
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
