/*
 * Puts a rig to sleep at night and wakes it in every other time state by sending a
 * TriggerSleepMessage through the assigned dispatcher.
 */
using UnityEngine;
using DravoVik.Utils.PropertyAttributes;
using DravoVik.Rigs.Behaviours;

namespace DravoVik.Time {
  public class TimeStateSleeper : MonoBehaviour, ITimeStateListener {
    [Implements(typeof(MonoBehaviour), typeof(IRigBehaviourMessageDispatcher))]
    [SerializeField] private MonoBehaviour m_MessageDispatcher;

    private IRigBehaviourMessageDispatcher MessageDispatcher {
      get {
        return m_MessageDispatcher as IRigBehaviourMessageDispatcher;
      }
    }

    public void TimeStateChanged(TimeState timeState) {
      if (MessageDispatcher != null) {
        bool sleep = timeState == TimeState.Night;
        MessageDispatcher.DispatchMessage(new TriggerSleepMessage(sleep));
      }
    }

    public void Reset() {
      // Unity calls Reset when the component is added or reset in the editor; this fills the
      // dispatcher from the first matching component on this object or its children.
      m_MessageDispatcher = GetComponentInChildren<IRigBehaviourMessageDispatcher>() as MonoBehaviour;
    }

    private void OnEnable() {
      TimeStateManager.Instance.Add(this);
    }

    private void OnDisable() {
      TimeStateManager.Instance.Remove(this);
    }
  }
}
