/*
 * Fades the alpha of a renderer's shared material to 1 during OpaqueTime and to 0 in other time
 * states. A change to a new state starts a spring coroutine on the alpha unless one is already
 * running, and a running one picks up the new target each frame. Because sharedMaterial is
 * written, every renderer sharing that material fades together.
 */
using System.Collections;
using UnityEngine;
using System;

namespace DravoVik.Time {
  public class TimeStateFader : MonoBehaviour, ITimeStateListener {
    [SerializeField] public TimeState OpaqueTime;
    [SerializeField] public MeshRenderer Renderer;

    [Range(0f, 1f)]
    [SerializeField] public float Response;
    [Range(0f, 1f)]
    [SerializeField] public float Damping;

    private TimeState TimeState { get; set; }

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
      // Repeats of the current state are ignored; TimeState starts at the enum's default value, so
      // a first call with that value does nothing.
      if (timeState == TimeState) return;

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

      Color color = Renderer.sharedMaterial.color;

      while (init || (Mathf.Abs(delta) > 1e-4f && Mathf.Abs(velocity) > 1e-4f)) {
        init = false;
        float target = 0f;
        if (TimeState == OpaqueTime) target = 1f;

        delta = target - color.a;
        velocity += delta * Response;
        color.a += velocity;
        velocity *= Damping;

        Renderer.sharedMaterial.color = color;

        yield return null;
      }

      float opacity = 0f;
      if (TimeState == OpaqueTime) opacity = 1f;

      // Reads the colour again and snaps only its alpha to the exact end value.
      color = Renderer.sharedMaterial.color;
      color.a = opacity;

      Renderer.sharedMaterial.color = color;

      OnTimeChanged += Fade;
    }
  }
}
