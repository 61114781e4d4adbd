/*
 * Runs a chosen Play, Pause or Stop on a ParallaxParticles when this component is enabled, and
 * another when it is disabled.
 */
using UnityEngine;
using DravoVik.Core;

namespace DravoVik.Effects
{
  public class ParticlesOnEnable : MonoBehaviour
  {
    public enum TriggerType
    {
      None,
      Play,
      Pause,
      Stop,
    }

    [SerializeField] public TriggerType TriggerOnEnable;
    [SerializeField] public TriggerType TriggerOnDisable;

    [SerializeField] public ParallaxParticles m_ParallaxParticles;

    /// <summary>
    /// Set after the enable action and cleared on disable, so a second OnEnable without an
    /// OnDisable in between does not repeat the action.
    /// </summary>
    private bool Unarmed { get; set; }

    void OnEnable()
    {
      if (Unarmed)
        return;

      // None has no case, so the switch does nothing for it.
      switch (TriggerOnEnable) {
      case TriggerType.Play:
        m_ParallaxParticles.Play();
        break;
      case TriggerType.Pause:
        m_ParallaxParticles.Pause();
        break;
      case TriggerType.Stop:
        m_ParallaxParticles.Stop();
        break;
      }

      Unarmed = true;
    }

    void OnDisable()
    {
      // Cleared first so the next enable fires again, whatever action is chosen for disable.
      Unarmed = false;

      switch (TriggerOnDisable) {
      case TriggerType.Play:
        m_ParallaxParticles.Play();
        break;
      case TriggerType.Pause:
        m_ParallaxParticles.Pause();
        break;
      case TriggerType.Stop:
        m_ParallaxParticles.Stop();
        break;
      }
    }
  }
}
