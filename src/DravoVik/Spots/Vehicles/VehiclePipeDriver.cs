/*
 * Animates a vehicle's exhaust pipe from the vehicle's horizontal speed. A phase in [0, 1)
 * advances with that speed, and its fourth power pulls back the rest offset of the StretchSpring
 * in the children. Each time the phase wraps, the pipe plays its audio, either at once or after
 * m_AudioDelay.
 */
using UnityEngine;
using DravoVik.Audio;
using DravoVik.Core;

namespace DravoVik.Spots.Vehicles
{
  public class VehiclePipeDriver : MonoBehaviour
  {
    #region Editor Spectacle
    [SerializeField]
    private GameObject m_Audio;

    [Range(0f, 1f)]
    [SerializeField]
    private float m_AudioDelay;

    [Range(0f, 1f)]
    [SerializeField]
    private float m_Freq;

    [Range(0f, 1f)]
    [SerializeField]
    private float m_WindupDist;
    #endregion

    #region Privates
    private float m_Phase;
    private StretchSpring m_Spring;
    #endregion

    #region Public API
    /// <summary>
    /// The windup uses the phase from the previous call; then the phase advances and any pending
    /// audio delay counts down.
    /// </summary>
    public void UpdatePipe(Vector2 velocity)
    {
      ApplyWindup();
      UpdatePhase(velocity);
      UpdateAudio();
    }
    #endregion

    #region Helpers
    /// <summary>
    /// Phase^4 stays small until late: at phase 0.5 the offset is one sixteenth of m_WindupDist,
    /// and it drops back near zero after the wrap.
    /// </summary>
    private void ApplyWindup()
    {
      Spring.RestOffset = -m_WindupDist * Mathf.Pow(Phase, 4);
    }
    private void UpdatePhase(Vector2 velocity)
    {
      Phase += m_Freq * Mathf.Abs(velocity.x);
    }
    private void Fire()
    {
      if (m_AudioDelay == 0)
      {
        PlayAudio();
      }
      else
      {
        TimeUntilAudio = m_AudioDelay;
      }
    }
    /// <summary>
    /// Counts down by fixedDeltaTime once per call. A Fire during a pending countdown starts it
    /// again from m_AudioDelay.
    /// </summary>
    private void UpdateAudio()
    {
      if (TimeUntilAudio > 0)
      {
        TimeUntilAudio -= UnityEngine.Time.fixedDeltaTime;
        if (TimeUntilAudio <= 0)
        {
          PlayAudio();
        }
      }
    }
    private void PlayAudio()
    {
      AudioUtil.PlayAudio(m_Audio);
    }
    #endregion

    #region Privatey Bits
    /// <summary>
    /// Taking % 1 changes the value only when it has reached 1 or more, and that change triggers
    /// Fire: 0.9 plus 0.2 stores about 0.1 and fires. The phase only grows, since UpdatePhase adds
    /// an absolute speed.
    /// </summary>
    private float Phase
    {
      get
      {
        return m_Phase;
      }
      set
      {
        m_Phase = value % 1f;
        if (m_Phase != value)
        {
          Fire();
        }
      }
    }
    private StretchSpring Spring
    {
      get
      {
        m_Spring =
          m_Spring ??
          GetComponentInChildren<StretchSpring>();
        return m_Spring;
      }
    }
    private Stretchable Stretchable
    {
      get
      {
        return Spring.Stretchable;
      }
    }
    private float TimeUntilAudio { get; set; }
    #endregion
  }
}
