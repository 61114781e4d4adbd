/*
 * Plays or stops a ParallaxParticles when something attaches to or detaches from a socket, with a
 * separate choice for each event. The socket is the serialized one, or else one found on this
 * object or its parents. The handlers stay hooked only while this component is enabled.
 */
using UnityEngine;
using DravoVik.Sockets;

namespace DravoVik.Effects
{
  public class ParticlesOnAttach : MonoBehaviour
  {
    public enum TriggerType
    {
      None,
      Play,
      Stop,
    }

    [SerializeField] Socket m_Socket;
    [SerializeField] public TriggerType OnAttach;
    [SerializeField] public TriggerType OnDetach;

    [SerializeField] public ParallaxParticles m_ParallaxParticles;

    public Socket Socket {
      get
      {
        // Cached after the first lookup, so a socket added later to a parent is not picked up.
        m_Socket = m_Socket ?? GetComponentInParent<Socket>();
        return m_Socket;
      }
    }

    private void OnEnable()
    {
      if (Socket != null) {
        // Removing first keeps a repeat OnEnable from adding the handler twice.
        Socket.OnDidDetach -= OnUnsocketed;
        Socket.OnDidDetach += OnUnsocketed;

        Socket.OnDidAttach -= OnSocketed;
        Socket.OnDidAttach += OnSocketed;
      }
    }
    private void OnDisable()
    {
      if (Socket != null) {
        Socket.OnDidDetach -= OnUnsocketed;
        Socket.OnDidAttach -= OnSocketed;
      }
    }

    private void OnSocketed(Socket socket, ISocketable socketable)
    {
      // None matches neither check, so no action is taken.
      if (OnAttach == TriggerType.Play)
        m_ParallaxParticles.Play();
      if (OnAttach == TriggerType.Stop)
        m_ParallaxParticles.Stop();
    }

    private void OnUnsocketed(Socket socket, ISocketable socketable)
    {
      // Detach uses its own choice, so an effect can, for example, play on attach and stop on
      // detach.
      if (OnDetach == TriggerType.Play)
        m_ParallaxParticles.Play();
      if (OnDetach == TriggerType.Stop)
        m_ParallaxParticles.Stop();
    }
  }
}
