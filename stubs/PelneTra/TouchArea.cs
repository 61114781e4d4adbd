// Stand-in for the touch library: an area of the screen made of the Collider2Ds on one object.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PelneTra
{
    /// <summary>
    /// Claims the touches that begin over an enabled Collider2D on its GameObject and tells the
    /// ITouchAreaObserver components there: down on claim, enter and exit as the touch moves in and
    /// out of the colliders, up on end, cancelled on cancel.
    /// </summary>
    public class TouchArea : MonoBehaviour, ISingleTouchObserver
    {
        [SerializeField] private Camera m_Camera;

        readonly HashSet<Touch> m_Inside = new HashSet<Touch>();

        public Camera Camera => m_Camera ? m_Camera : Camera.main;

        void OnEnable() => TouchDispatcher.Instance.Add(this, 0, false);
        void OnDisable() => TouchDispatcher.Instance.Remove(this);

        public bool OnTouchBegan(Touch touch)
        {
            if (!Contains(touch)) return false;
            m_Inside.Add(touch);
            Notify(o => o.OnTouchDown(this, touch));
            return true;
        }

        public void OnTouchMoved(Touch touch)
        {
            if (Contains(touch) == m_Inside.Contains(touch)) return;
            if (m_Inside.Add(touch)) Notify(o => o.OnTouchEnter(this, touch));
            else { m_Inside.Remove(touch); Notify(o => o.OnTouchExit(this, touch)); }
        }

        public void OnTouchEnded(Touch touch)
        {
            m_Inside.Remove(touch);
            Notify(o => o.OnTouchUp(this, touch));
        }

        public void OnTouchCancelled(Touch touch)
        {
            m_Inside.Remove(touch);
            Notify(o => o.OnTouchCancelled(this, touch));
        }

        bool Contains(Touch touch)
        {
            Vector2 point = Camera.ScreenToWorldPoint(touch.Position);
            foreach (Collider2D collider in GetComponents<Collider2D>())
                if (collider.OverlapPoint(point)) return true;
            return false;
        }

        void Notify(Action<ITouchAreaObserver> call)
        {
            foreach (ITouchAreaObserver observer in GetComponents<ITouchAreaObserver>())
                if (!(observer is Behaviour b) || b.isActiveAndEnabled) call(observer);
        }
    }
}
