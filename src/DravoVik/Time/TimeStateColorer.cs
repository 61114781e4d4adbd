/*
 * Tints a MaterialColorer toward TintColor during TintTime and back to white in other time states.
 * Each change starts a coroutine that springs Progress, the blend from white, toward 1 or 0,
 * unless one is already running. A running fade reads TimeState every frame, so it follows the new
 * state.
 */
using System.Collections;
using UnityEngine;
using System;

using DravoVik.Effects.Color;

namespace DravoVik.Time {
  public class TimeStateColorer : MonoBehaviour, ITimeStateListener {
    [SerializeField] public MaterialColorer MaterialColorer;

    [SerializeField] public TimeState TintTime;
    [SerializeField] public Color TintColor;

    [Range(0f, 1f)]
    [SerializeField] public float Response;
    [Range(0f, 1f)]
    [SerializeField] public float Damping;

    private TimeState TimeState { get; set; }
    private float Progress { get; set; }

    private Action OnTimeChanged;

    private void Awake() {
      OnTimeChanged += Fade;
    }

    private void OnEnable() {
      TimeStateManager.Instance.Add(this);
    }

    private void OnDisable() {
      TimeStateManager.Instance.Remove(this);
      // Deactivating stops a running fade, so the handler it would re-add is put back here.
      if (!gameObject.activeInHierarchy) {
        OnTimeChanged -= Fade;
        OnTimeChanged += Fade;
      }
    }

    public void TimeStateChanged(TimeState timeState) {
      TimeState = timeState;

      if (OnTimeChanged != null) OnTimeChanged();
    }

    private void Fade() {
      OnTimeChanged -= Fade;
      StartCoroutine(FadeAsync());
    }

    private IEnumerator FadeAsync() {
      float delta = 0f;
      float velocity = 0f;
      bool init = true;

      // The first pass always runs because delta and velocity start at zero; after that, the loop
      // ends once either the gap or the speed falls within 1e-4.
      while (init || (Mathf.Abs(delta) > 1e-4f && Mathf.Abs(velocity) > 1e-4f)) {
        init = false;
        float target = 0f;
        if (TimeState == TintTime) target = 1f;

        delta = target - Progress;
        // Damped spring step; e.g. Response 0.2 and Damping 0.5 going from 0 to 1 give velocity
        // 0.2, Progress 0.2, then velocity decays to 0.1.
        velocity += delta * Response;
        Progress += velocity;
        velocity *= Damping;

        MaterialColorer.Color = Color.Lerp(Color.white, TintColor, Progress);

        yield return null;
      }

      Progress = 0f;
      if (TimeState == TintTime) Progress = 1f;

      MaterialColorer.Color = Color.Lerp(Color.white, TintColor, Progress);

      OnTimeChanged += Fade;
    }
  }
}
