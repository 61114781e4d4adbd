/*
 * Moves a Moveable toward the Transform listed for the current time state, using a damped spring.
 * TimeStateChanged picks the target, then starts a coroutine unless one is already running; a
 * running one reads MoveTarget every frame, so a new state redirects it. The target's position is
 * read at each step, so a moving target is followed until the mover settles.
 */
using System.Collections;
using UnityEngine;
using System;
using System.Collections.Generic;

using DravoVik.Core;

namespace DravoVik.Time {
  [System.Serializable]
  public class TimeStateMoveTarget {
    [SerializeField]
    public TimeState TimeState;
    [SerializeField]
    public Transform TargetTransform;
  }

  public class TimeStateMover : MonoBehaviour, ITimeStateListener {
    [SerializeField] public Moveable Moveable;

    [SerializeField] public List<TimeStateMoveTarget> Targets;

    [Range(0f, 1f)]
    [SerializeField] public float Response;
    [Range(0f, 1f)]
    [SerializeField] public float Damping;

    public TimeStateMoveTarget MoveTarget { get; set; }

    private Action OnTimeChanged;

    private void Awake() {
      OnTimeChanged += MoveTowardsTarget;
    }

    private void OnEnable() {
      TimeStateManager.Instance.Add(this);
    }

    private void OnDisable() {
      TimeStateManager.Instance.Remove(this);
      // Deactivating stops a running move, so the handler it would re-add is put back here.
      if (!gameObject.activeInHierarchy) {
        OnTimeChanged -= MoveTowardsTarget;
        OnTimeChanged += MoveTowardsTarget;
      }
    }

    public void TimeStateChanged(TimeState timeState) {
      // Last matching entry wins; with no match the previous target, possibly null, is kept, and
      // with none yet there is nothing to move to.
      foreach (TimeStateMoveTarget target in Targets) {
        if (target.TimeState == timeState) {
          MoveTarget = target;
        }
      }

      if (OnTimeChanged != null && MoveTarget != null) OnTimeChanged();
    }

    private void MoveTowardsTarget() {
      OnTimeChanged -= MoveTowardsTarget;
      StartCoroutine(MoveTowardsTargetAsync());
    }

    private IEnumerator MoveTowardsTargetAsync() {
      Vector2 delta = Vector2.zero;
      Vector2 velocity = Vector2.zero;
      bool init = true;

      // Continues while either the gap or the speed is above the threshold, comparing squared
      // lengths; 1e-5 corresponds to a length of about 0.003.
      while (init || (delta.sqrMagnitude > 1e-5f || velocity.sqrMagnitude > 1e-5f)) {
        init = false;
        delta = (Vector2)MoveTarget.TargetTransform.position - Moveable.Position;
        velocity += delta * Response;
        // e.g. Response 0.5, Damping 0.5 and a gap of (2,0): velocity becomes (1,0), the position
        // moves 1, then velocity halves to (0.5,0).
        Moveable.Position += velocity;
        velocity *= Damping;

        yield return null;
      }

      Moveable.Position = MoveTarget.TargetTransform.position;

      OnTimeChanged += MoveTowardsTarget;
    }
  }
}
