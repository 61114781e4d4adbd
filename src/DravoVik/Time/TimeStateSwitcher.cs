/*
 * Sets the global time state to its configured TimeState when its Grabbable is released after a
 * tap. Grabs themselves are ignored, and the handlers are attached while enabled and removed on
 * disable.
 */
using UnityEngine;

using DravoVik.Core;
using PelneTra;

namespace DravoVik.Time {
  public class TimeStateSwitcher : MonoBehaviour {
    [SerializeField] public TimeState TimeState;

    [SerializeField] public Grabbable Grabbable;

    private void OnEnable() {
      SubscribeToGrabbable(Grabbable);
    }

    private void OnDisable() {
      UnsubscribeFromGrabbable(Grabbable);
    }

    private void SubscribeToGrabbable(Grabbable grabbable) {
      // Removing first keeps the handlers from being attached twice.
      UnsubscribeFromGrabbable(grabbable);

      if (grabbable) {
        grabbable.OnGrab += OnGrab;
        grabbable.OnRelease += OnRelease;
      }
    }

    private void UnsubscribeFromGrabbable(Grabbable grabbable) {
      if (grabbable) {
        grabbable.OnGrab -= OnGrab;
        grabbable.OnRelease -= OnRelease;
      }
    }

    private void OnGrab(Grabbable grabbable, PelneTra.Touch touch) {}

    private void OnRelease(Grabbable grabbable, PelneTra.Touch touch) {
      if (touch.IsTap) {
        TimeStateManager.Instance.SetTime(TimeState);
      }
    }
  }
}
