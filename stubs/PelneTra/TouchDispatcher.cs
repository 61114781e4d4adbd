// Stand-in for the touch library: hands each touch to the observer that claims it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PelneTra
{
    /// <summary>
    /// Offers each new touch to the observers by priority (highest first; among equals, components
    /// nearer the camera, i.e. with smaller world z, first) and binds it to the first that claims it.
    /// A bound touch's moves, end and cancel go to its observer alone; an unbound touch's go to the
    /// observers added for unbound touches, and the first of them to return true binds it.
    /// </summary>
    public class TouchDispatcher
    {
        class Entry
        {
            public ISingleTouchObserver Observer;
            public int Priority;
            public bool Unbound;
        }

        enum Phase { Began, Moved, Ended, Cancelled }

        readonly List<Entry> m_Entries = new List<Entry>();
        readonly Dictionary<int, Touch> m_Touches = new Dictionary<int, Touch>();
        readonly List<(Phase phase, int finger, Vector2 position)> m_Queue = new List<(Phase, int, Vector2)>();

        public static TouchDispatcher Instance { get; } = new TouchDispatcher();

        /// <param name="unbound">True: the observer also hears the touches no observer has bound,
        /// through IUnboundSingleTouchObserver.</param>
        public void Add(ISingleTouchObserver observer, int priority, bool unbound) =>
            m_Entries.Add(new Entry { Observer = observer, Priority = priority, Unbound = unbound });

        public void Remove(ISingleTouchObserver observer) => m_Entries.RemoveAll(e => e.Observer == observer);

        #region Stand-in host API (not the touch library's): the host feeds fingers in screen pixels

        public void Began(int finger, Vector2 screenPosition) => Queue(Phase.Began, finger, screenPosition);
        public void Moved(int finger, Vector2 screenPosition) => Queue(Phase.Moved, finger, screenPosition);
        public void Ended(int finger) => Queue(Phase.Ended, finger, default);
        public void Cancelled(int finger) => Queue(Phase.Cancelled, finger, default);

        // Queued events are dispatched at the start of the next frame. Host.Reset clears the
        // BeforeUpdate subscribers, so every queued event subscribes again, once.
        void Queue(Phase phase, int finger, Vector2 position)
        {
            m_Queue.Add((phase, finger, position));
            Host.BeforeUpdate -= Process;
            Host.BeforeUpdate += Process;
        }

        #endregion

        void Process()
        {
            // A finger that does not move this frame has PreviousPosition == Position.
            foreach (Touch touch in m_Touches.Values) touch.PreviousPosition = touch.Position;
            var queue = m_Queue.ToArray();
            m_Queue.Clear();
            // An exception in a handler is logged, as the engine does for messages, and the
            // frame goes on.
            foreach (var (phase, finger, position) in queue)
            {
                try
                {
                    if (phase == Phase.Began) Begin(m_Touches[finger] = new Touch(finger, position));
                    else if (m_Touches.TryGetValue(finger, out Touch touch))
                    {
                        if (phase == Phase.Moved) touch.MoveTo(position);
                        else m_Touches.Remove(finger);
                        Dispatch(phase, touch);
                    }
                }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        void Begin(Touch touch)
        {
            foreach (Entry entry in Ordered())
                if (entry.Observer.OnTouchBegan(touch)) { Bind(touch, entry.Observer); return; }
            OfferUnbound(touch, o => o.OnUnboundTouchBegan(touch));
        }

        void Dispatch(Phase phase, Touch touch)
        {
            ISingleTouchObserver observer = touch.Observer;
            if (observer == null)
                OfferUnbound(touch, phase == Phase.Moved ? o => o.OnUnboundTouchMoved(touch)
                    : phase == Phase.Ended ? o => o.OnUnboundTouchEnded(touch) : (Func<IUnboundSingleTouchObserver, bool>)(o => o.OnUnboundTouchCancelled(touch)));
            // A removed observer hears no more of the touches bound to it.
            else if (m_Entries.Any(e => e.Observer == observer))
            {
                if (phase == Phase.Moved) observer.OnTouchMoved(touch);
                else if (phase == Phase.Ended) observer.OnTouchEnded(touch);
                else observer.OnTouchCancelled(touch);
            }
        }

        void OfferUnbound(Touch touch, Func<IUnboundSingleTouchObserver, bool> offer)
        {
            foreach (Entry entry in Ordered())
                if (entry.Unbound && entry.Observer is IUnboundSingleTouchObserver observer && offer(observer)) { Bind(touch, observer); return; }
        }

        static void Bind(Touch touch, ISingleTouchObserver observer)
        {
            touch.Observer = observer;
            touch.HasEverBeenBound = true;
        }

        List<Entry> Ordered() => m_Entries
            .OrderByDescending(e => e.Priority)
            .ThenBy(e => e.Observer is Component c ? c.transform.position.z : float.PositiveInfinity)
            .ToList();
    }
}
