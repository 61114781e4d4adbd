// Stand-in for the navigation library: the on-screen home button, tapped through the touch library.
using System;
using PelneTra;
using UnityEngine;
using Touch = PelneTra.Touch;

namespace CalterelNavigation
{
    /// <summary>
    /// The on-screen button that leads home: a tap on its TouchArea runs Action.
    /// </summary>
    [RequireComponent(typeof(TouchArea))]
    public class HomeButton : MonoBehaviour, ITouchAreaObserver
    {
        public Action Action { get; set; }

        public void Show()
        {
            gameObject.SetActive(true);
            Host.Report("navigation: show " + name);
        }

        public void OnTouchUp(TouchArea touchArea, Touch touch)
        {
            if (touch.IsTap) Action?.Invoke();
        }

        public void OnTouchDown(TouchArea touchArea, Touch touch) { }

        public void OnTouchEnter(TouchArea touchArea, Touch touch) { }

        public void OnTouchExit(TouchArea touchArea, Touch touch) { }

        public void OnTouchCancelled(TouchArea touchArea, Touch touch) { }
    }
}
