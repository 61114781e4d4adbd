/*
 * Holds the current time state, starting at Day, and broadcasts each change to the listeners that
 * added themselves. Instance finds the scene's manager on first use and clears itself when that
 * manager is destroyed, so a later lookup searches again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DravoVik.Time {
  public class TimeStateManager : MonoBehaviour {
    private static TimeStateManager s_Instance;
    private List<ITimeStateListener> m_Listeners;

    private TimeState m_TimeState;

    public static TimeStateManager Instance {
      get {
        s_Instance = s_Instance ?? FindObjectOfType<TimeStateManager>();
        return s_Instance;
      }
    }

    private static void OnDestroy(TimeStateManager instance) {
      if (s_Instance == instance) s_Instance = null;
    }

    private void OnDestroy() {
      OnDestroy(this);
    }

    public TimeState TimeState {
      get {
        return m_TimeState;
      }
    }

    private List<ITimeStateListener> Listeners {
      get {
        m_Listeners = m_Listeners ?? new List<ITimeStateListener>();
        return m_Listeners;
      }
    }

    private void Awake() {
      m_TimeState = TimeState.Day;
    }

    public void Add(ITimeStateListener listener) {
      Listeners.Add(listener);
    }

    public void Remove(ITimeStateListener listener) {
      Listeners.Remove(listener);
    }

    public void SetTime(TimeState timeState) {
      m_TimeState = timeState;

      // Listeners are called in the order they were added; a listener added twice is called twice.
      foreach (ITimeStateListener listener in Listeners) {
        listener.TimeStateChanged(TimeState);
      }
    }
  }
}
