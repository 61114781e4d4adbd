/*
 * Registers with the time state manager while enabled and stores each time state it receives, then
 * invokes OnTimeChanged. Awake adds TimeStateBehaviour to that delegate, and it removes itself, so
 * it runs on the first change only.
 */
using System.Collections.Generic;
using System;
using DravoVik;
using DravoVik.Sockets;
using DravoVik.Core;
using DravoVik.Time;

namespace Zoo.Time {

public class TimeStatePieceBehaviour : UnityEngine.MonoBehaviour, ITimeStateListener {

  // PRIVATE -
  System.Action OnTimeChanged;

  TimeState TimeState { get; set; }
  float Progress { get; set; }

  void Awake() {
    OnTimeChanged += TimeStateBehaviour;
  }

  void OnEnable () {
    TimeStateManager.Instance.Add(this);
  }

  void OnDisable () {
    TimeStateManager.Instance.Remove(this);
  }

  public void TimeStateChanged(TimeState timeState) {
    TimeState = timeState;

    if( OnTimeChanged != null ) {
      OnTimeChanged();
    }
  }

  void TimeStateBehaviour() {
    OnTimeChanged -= TimeStateBehaviour;
  }

}
}
