/*
 * Gives a socketed object its own particle emitter when it attaches to, or detaches from, the
 * socket, as chosen by OnAttach and OnDetach. A static dictionary shared by every ParticleGiver
 * remembers the emitter made for each Socketable. A repeat trigger replays the stored emitter if
 * it uses the same particle system. Otherwise the entry is dropped and a new emitter is built on a
 * new Layer within the Socketable's layer.
 */
using System.Collections.Generic;
using UnityEngine;
using DravoVik.Sockets;
using TalsaVio.Depth;

namespace DravoVik.Effects
{
  public class ParticleGiver : MonoBehaviour
  {
    public enum TriggerType
    {
      None,
      Give,
    }

    [SerializeField] Socket m_Socket;
    [SerializeField]public TriggerType OnAttach;
    [SerializeField]public TriggerType OnDetach;
    [SerializeField]public bool AddToFront;

    [SerializeField] public ParallaxParticles ParallaxParticles;
    /// <summary>
    /// Static, so all givers share one map, keyed by the Socketable itself.
    /// </summary>
    protected static Dictionary<Socketable, ParallaxParticles> m_GivenParticles;
    protected static Dictionary<Socketable, ParallaxParticles> GivenParticles
    {
     get {
       m_GivenParticles = m_GivenParticles ?? new Dictionary<Socketable, ParallaxParticles>();
       return m_GivenParticles;
     }
    }

    private void OnEnable() {
      if (Socket != null) {
        Socket.OnDidDetach -= OnUnsocketed;
        Socket.OnDidDetach += OnUnsocketed;

        Socket.OnDidAttach -= OnSocketed;
        Socket.OnDidAttach += OnSocketed;
      }
    }
    private void OnDisable() {
      if (Socket != null) {
        Socket.OnDidDetach -= OnUnsocketed;
        Socket.OnDidAttach -= OnSocketed;
      }
    }

    public Socket Socket {
      get
      {
        // Falls back to a Socket on this object or a parent, and caches whatever it finds.
        m_Socket = m_Socket ?? GetComponentInParent<Socket>();
        return m_Socket;
      }
    }

    private void OnSocketed(Socket socket, ISocketable socketable) {
      if (OnAttach == TriggerType.Give)
        GiveSocketableParticles(socketable);
    }

    private void OnUnsocketed(Socket socket, ISocketable socketable) {
      if (OnDetach == TriggerType.Give)
        GiveSocketableParticles(socketable);
    }

    private void GiveSocketableParticles(ISocketable socketable) {
      if (GivenParticles.ContainsKey(socketable.Socketable)) {
        ParallaxParticles p = GivenParticles[socketable.Socketable];
        // An emitter is reused only when it still exists and points at the same particle system
        // reference as this giver's.
        if (p != null && p.ParticleSystem == this.ParallaxParticles.ParticleSystem) {
          p.Play();
          return;
        } else {
          // The old entry is removed so the Add below cannot hit a duplicate key.
          GivenParticles.Remove(socketable.Socketable);
        }
      }

      GameObject emitter = new GameObject();
      emitter.name = this.ParallaxParticles.ParticleSystem.name + " particle system from: " + this.gameObject.name;
      Layer layer = emitter.AddComponent<Layer>();
      // Index 0 puts the new layer first in the Socketable's layer; Add appends it last.
      if (!AddToFront)
        socketable.Socketable.Layer.Insert(0, layer);
      else
        socketable.Socketable.Layer.Add(layer);

      emitter.transform.localPosition = Vector3.zero;
      // The object stays inactive while the component is set up, so ParallaxParticles.OnEnable
      // runs only after m_Socketable is assigned and can subscribe to it.
      emitter.SetActive(false);

      ParallaxParticles particles = emitter.AddComponent<ParallaxParticles>();
      particles.ParticleSystem = this.ParallaxParticles.ParticleSystem;
      particles.DefaultParallaxSpace = this.ParallaxParticles.DefaultParallaxSpace;
      particles.m_Socketable = socketable.Socketable;

      GivenParticles.Add(socketable.Socketable, particles);
      emitter.SetActive(true);
      // Play happens after activation, because NewParticles returns nothing while the component is
      // disabled.
      particles.Play();
    }
  }
}
