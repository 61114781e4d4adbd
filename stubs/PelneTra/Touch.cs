// Stand-in for the touch library: one finger's touch, in screen pixels.
using UnityEngine;

namespace PelneTra
{
    /// <summary>
    /// One finger on the screen from touch-down to touch-up or cancel. The dispatcher updates it.
    /// </summary>
    public class Touch
    {
        // A tap stays within TapDistance screen pixels of where it began and is younger than
        // TapTime seconds of game time.
        const float TapDistance = 10f, TapTime = 0.5f;

        readonly Vector2 m_StartPosition;
        readonly float m_StartTime;
        bool m_HasStrayed;

        internal Touch(int fingerId, Vector2 position)
        {
            FingerId = fingerId;
            Position = PreviousPosition = m_StartPosition = position;
            m_StartTime = Time.time;
        }

        public int FingerId { get; }
        public Vector2 Position { get; private set; }
        /// <summary>Where the touch was before its latest move, or Position if it did not move in the last frame.</summary>
        public Vector2 PreviousPosition { get; internal set; }
        public bool HasEverBeenBound { get; internal set; }
        public bool IsTap => !m_HasStrayed && Time.time - m_StartTime < TapTime;

        internal ISingleTouchObserver Observer { get; set; }

        internal void MoveTo(Vector2 position)
        {
            PreviousPosition = Position;
            Position = position;
            m_HasStrayed |= (position - m_StartPosition).magnitude > TapDistance;
        }
    }
}
