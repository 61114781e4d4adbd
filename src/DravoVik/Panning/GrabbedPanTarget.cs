/*
 * While the nearest Grabbable in this object's parents is held, the nearest Moveable in its
 * parents stays in the PanTargetTracker's target set. Release takes it out again. All three
 * components are looked up lazily through GetComponentInParent unless assigned. The grab and
 * release handlers are attached in OnEnable and detached in OnDisable.
 */
using DravoVik.Core;
using PelneTra;
using UnityEngine;
using Touch = PelneTra.Touch;

namespace DravoVik.Panning
{
    // Adds the target's Moveable as a subject for the Pan Controller's tracking force.
    public class GrabbedPanTarget : MonoBehaviour
    {
        [SerializeField] private Grabbable m_Grabbable; // Trigger.
        [SerializeField] private Moveable m_Moveable; // Subject.

        private PanTargetTracker m_Tracker;

        private Grabbable Grabbable => m_Grabbable = m_Grabbable
            ?? GetComponentInParent<Grabbable>();
        private Moveable Moveable => m_Moveable = m_Moveable
            ?? GetComponentInParent<Moveable>();
        private PanTargetTracker Tracker => m_Tracker = m_Tracker
            ?? GetComponentInParent<PanTargetTracker>();

        private void OnEnable()
        {
            SubscribeToGrabbable(Grabbable);
        }

        private void OnDisable()
        {
            UnsubscribeFromGrabbable(Grabbable);
        }

        private void OnGrab(Grabbable grabbable, Touch touch)
        {
            // Unity's bool conversion skips the call when no tracker is found or it was destroyed;
            // Add itself ignores a null Moveable and one already in the set.
            if (Tracker)
            {
                Tracker.Add(Moveable);
            }
        }

        private void OnRelease(Grabbable grabbable, Touch touch)
        {
            if (Tracker)
            {
                Tracker.Remove(Moveable);
            }
        }

        private void SubscribeToGrabbable(Grabbable grabbable)
        {
            // Detaching first keeps a repeated enable from attaching each handler twice, since
            // removing a delegate that is not attached does nothing.
            UnsubscribeFromGrabbable(grabbable);

            if (grabbable)
            {
                grabbable.OnGrab += OnGrab;
                grabbable.OnRelease += OnRelease;
            }
        }

        private void UnsubscribeFromGrabbable(Grabbable grabbable)
        {
            if (grabbable)
            {
                grabbable.OnGrab -= OnGrab;
                grabbable.OnRelease -= OnRelease;
            }
        }
    }
}
