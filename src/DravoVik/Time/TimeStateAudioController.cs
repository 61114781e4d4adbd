/*
 * Fades the volume of an audio proximity point toward a level chosen for each time state.
 * TimeStateManager calls TimeStateChanged on this listener while it is enabled, and the matching
 * entry sets the target. The OnTimeChanged delegate then starts a fade coroutine. The fade handler
 * removes itself while running and re-adds itself when done, so only one fade runs at a time and
 * changes arriving mid-fade just retarget it.
 */
using UnityEngine;
using System;
using System.Collections;
using DravoVik.Audio;
using DravoVik.Utils.PropertyAttributes;
using System.Collections.Generic;

namespace DravoVik.Time {
  [System.Serializable]
  public class TimeStateVolumeTarget {
    [SerializeField]
    public TimeState TimeState;

    [Range(0f, 1f)]
    [SerializeField]
    public float VolumeTarget;
  }

  public class TimeStateAudioController : MonoBehaviour, ITimeStateListener {
    [Implements(typeof(MonoBehaviour), typeof(IAudioProximityPoint))]
    [SerializeField] private MonoBehaviour m_AudioProximityPoint;

    [SerializeField]
    public List<TimeStateVolumeTarget> VolumeTargets;

    [Range(0f, 0.5f)]
    [SerializeField]
    public float FadeResponse;

    private float TargetVolume { get; set; }

    private Action OnTimeChanged;

    public IAudioProximityPoint Audio {
      get {
        return m_AudioProximityPoint as IAudioProximityPoint;
      }
    }

    private void Awake() {
      OnTimeChanged += FadeVolume;
    }

    private void OnEnable() {
      TimeStateManager.Instance.Add(this);
    }

    private void OnDisable() {
      TimeStateManager.Instance.Remove(this);
      // Deactivating stops a running fade, so the handler it would re-add is put back here.
      if (!gameObject.activeInHierarchy) {
        OnTimeChanged -= FadeVolume;
        OnTimeChanged += FadeVolume;
      }
    }

    public void TimeStateChanged(TimeState timeState) {
      foreach (TimeStateVolumeTarget target in VolumeTargets) {
        if (target.TimeState == timeState) {
          // The last matching entry wins; with no match the previous target is kept.
          TargetVolume = target.VolumeTarget;
        }
      }

      if (OnTimeChanged != null) OnTimeChanged();
    }

    private void FadeVolume() {
      OnTimeChanged -= FadeVolume;
      StartCoroutine(FadeAsync());
    }

    private IEnumerator FadeAsync() {
      float delta = TargetVolume - Audio.Volume;

      while (Mathf.Abs(delta) > 1e-4f) {
        // Each frame closes a fixed fraction of the gap: with FadeResponse 0.1 and a gap of 1, the
        // gap becomes 0.9, then 0.81, until it is within 1e-4.
        Audio.Volume += delta * FadeResponse;
        delta = TargetVolume - Audio.Volume;
        yield return null;
      }

      if (TargetVolume == 0f) {
        Audio.Volume = 0f;
      }

      OnTimeChanged += FadeVolume;
    }
  }
}
