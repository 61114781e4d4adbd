/*
 * Listens for touches on the required TouchArea and forwards them to a Grabbable found among the
 * children. A touch going down or entering the area grabs with the area's camera. Lifting or
 * cancelling the touch releases. Leaving the area does nothing, so a touch dragged outside keeps
 * its grab until it ends.
 */
using UnityEngine;
using PelneTra;
using Touch = PelneTra.Touch;

namespace DravoVik.Core
{
    /// <summary>
    /// Turns touch events on its TouchArea into grabs and releases of a
    /// Grabbable.
    /// </summary>
    [RequireComponent (typeof (TouchArea))]
    public class TouchAreaGrabber : MonoBehaviour, ITouchAreaObserver
    {
        /// <summary>
        /// FirstTouch ignores new touches while the Grabbable is held; LastTouch lets each new
        /// touch take it over.
        /// </summary>
        private enum GrabberMode
        {
            FirstTouch,
            LastTouch
        }

        [SerializeField]
        private Grabbable m_Grabbable;

        [SerializeField]
        private GrabberMode m_Mode;

        private Grabbable Grabbable
        {
            get {
                // The child lookup runs only while no Grabbable is stored, and the result is kept.
                m_Grabbable = m_Grabbable ?? GetComponentInChildren<Grabbable>();
                return m_Grabbable;
            }
        }

        private GrabberMode Mode
        {
            get { return m_Mode; }
        }
        
        public void OnTouchCancelled(TouchArea touchArea, Touch touch)
        {
            Release(touch);
        }

        public void OnTouchDown(TouchArea touchArea, Touch touch)
        {
            Grab(touchArea.Camera, touch);
        }

        public void OnTouchEnter(TouchArea touchArea, Touch touch)
        {
            Grab(touchArea.Camera, touch);
        }

        public void OnTouchExit(TouchArea touchArea, Touch touch)
        {
           
        }

        public void OnTouchUp(TouchArea touchArea, Touch touch)
        {
           Release(touch);
        }

        private void Grab(Camera camera, Touch touch)
        {
            if (this.Grabbable)
            {
                // In FirstTouch mode, a second finger entering the area while one already holds
                // the item is ignored.
                if (Mode == GrabberMode.LastTouch || !this.Grabbable.IsGrabbed)
                {
                    this.Grabbable.Grab(camera, touch);
                }
            }
        }

        private void Release(Touch touch)
        {
            if (this.Grabbable)
            {
                // The ending touch is passed on, so the Grabbable learns which touch was released.
                this.Grabbable.Release(touch);
            }
        }
    }
}
