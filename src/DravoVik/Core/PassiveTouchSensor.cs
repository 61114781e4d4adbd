using PelneTra;
using UnityEngine;
using Touch = PelneTra.Touch;

namespace DravoVik.Core
{
    /// <summary>
    /// Fires OnTrigger when a touch begins over a Collider2D on this object. It never binds the
    /// touch, so whatever lies under it can still be grabbed or panned.
    /// </summary>
    public class PassiveTouchSensor : MonoBehaviour, ISingleTouchObserver
    {
        // Asked before any observer that might bind the touch.
        private const int Priority = int.MaxValue;

        public event System.Action OnTrigger;

        private void OnEnable()
        {
            TouchDispatcher.Instance.Add(this, Priority, false);
        }

        private void OnDisable()
        {
            TouchDispatcher.Instance.Remove(this);
        }

        public bool OnTouchBegan(Touch touch)
        {
            Vector2 point = Camera.main.ScreenToWorldPoint(touch.Position);

            foreach (Collider2D collider in GetComponents<Collider2D>())
            {
                if (collider.OverlapPoint(point))
                {
                    if (OnTrigger != null)
                    {
                        OnTrigger();
                    }
                    break;
                }
            }

            return false;
        }

        public void OnTouchMoved(Touch touch) { }

        public void OnTouchEnded(Touch touch) { }

        public void OnTouchCancelled(Touch touch) { }
    }
}
