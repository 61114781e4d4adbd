using System;
using UnityEngine;
using Touch = PelneTra.Touch;

namespace DravoVik.Core
{
    /// <summary>
    /// A handle held by one touch at a time. While held, TouchPosition follows the touch in world
    /// space; GrabOffset is the grabbed point's offset from Position.
    /// </summary>
    public class Grabbable : MonoBehaviour
    {
        private Camera m_Camera;

        public event Action<Grabbable, Touch> OnGrab;
        public event Action<Grabbable, Touch> OnRelease;

        public Touch Touch { get; private set; }

        public bool IsGrabbed => Touch != null;

        public Vector2 Position => transform.position;

        public Vector2 GrabOffset { get; set; }

        /// <summary>
        /// When not held this is the grabbed point itself, so a drag toward it has no gap to close
        /// and resting items stay put.
        /// </summary>
        public Vector2 TouchPosition
        {
            get { return IsGrabbed ? (Vector2)m_Camera.ScreenToWorldPoint(Touch.Position) : Position + GrabOffset; }
        }

        /// <summary>
        /// A new touch takes over a held grab; the old touch is not released.
        /// </summary>
        public void Grab(Camera camera, Touch touch)
        {
            m_Camera = camera;
            Touch = touch;
            GrabOffset = TouchPosition - Position;

            if (OnGrab != null)
            {
                OnGrab(this, touch);
            }
        }

        /// <summary>
        /// Ignored unless the touch is the one held.
        /// </summary>
        public void Release(Touch touch)
        {
            if (IsGrabbed && touch == Touch)
            {
                Touch = null;

                if (OnRelease != null)
                {
                    OnRelease(this, touch);
                }
            }
        }
    }
}
