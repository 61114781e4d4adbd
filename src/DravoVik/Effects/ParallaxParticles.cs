/*
 * Spawns a fresh copy of a particle-system prefab under this object each time Play runs. Every
 * system in the copy gets a custom simulation space, chosen in order as a ParallaxTransform on
 * this object or a parent, then DefaultParallaxSpace, then this transform. The copy's Layer is
 * added to this object's Layer, and depth changes rewrite the z of live particles. When the
 * watched Socketable detaches, the live copy moves under the socket. When it attaches while still
 * emitting, a new copy takes over for the remaining duration.
 */
using UnityEngine;
using TalsaVio.Depth;
using DravoVik.Parallax;
using DravoVik.Sockets;

namespace DravoVik.Effects
{
  public class ParallaxParticles : MonoBehaviour
  {
    [SerializeField] private ParticleSystem m_ParticleSystem;
    [SerializeField] public ParallaxTransform DefaultParallaxSpace;
    [SerializeField] public Socketable m_Socketable;

    public ParticleSystem ParticleSystem
    {
      get { return m_ParticleSystem; }
      set { m_ParticleSystem = value; }
    }
    private ParticleSystem CurrentSystem { get; set; }
    private void OnEnable() {
      // Removing each handler before adding it keeps repeated enables from subscribing twice.
      if (m_Socketable != null) {
        m_Socketable.OnDidDetach -= OnUnsocketed;
        m_Socketable.OnDidDetach += OnUnsocketed;

        m_Socketable.OnDidAttach -= OnSocketed;
        m_Socketable.OnDidAttach += OnSocketed;
      }
    }
    private void OnDisable() {
      if (m_Socketable != null) {
        m_Socketable.OnDidDetach -= OnUnsocketed;
        m_Socketable.OnDidAttach -= OnSocketed;
      }
    }

    public void Play() {
      // The previous copy is only stopped, not destroyed, before CurrentSystem is replaced.
      Stop();
      CurrentSystem = NewParticles();
      if (CurrentSystem != null)
        CurrentSystem.Play();
    }
    public void Pause() {
      if (CurrentSystem) {
        CurrentSystem.Pause();
      }
    }
    public void Stop() {
      if (CurrentSystem) {
        CurrentSystem.Stop();
      }
    }

    private ParticleSystem NewParticles() {
      // While this component is disabled no copy is made, so Play does nothing.
      if (!this.enabled)
        return null;

      if (m_ParticleSystem == null) {
        Debug.LogWarningFormat(this.gameObject, "Trying to instantiate a null Parallax Particle system on {0}.", this.gameObject);
        return null;
      }

      Transform objectTransform = this.transform;
      Transform parallaxTransform = this.DefaultParallaxSpace != null ? this.DefaultParallaxSpace.transform : this.transform;

      // Instantiate source object Particle System
      GameObject particle = GameObject.Instantiate(m_ParticleSystem.gameObject);
      particle.name = "Particle : " + objectTransform.name;
      particle.transform.parent = objectTransform;
      // The copy starts at this object's local origin as its child.
      particle.transform.localPosition = Vector3.zero;
      ParticleSystem cloneSystem = particle.GetComponent<ParticleSystem>();

      // Fix all Subsystems
      ParallaxTransform parallaxTransformParent = objectTransform.GetComponentInParent<ParallaxTransform>();
      // GetComponentsInChildren includes the root system, so the root and all sub-systems get the
      // custom space.
      ParticleSystem[] systems = cloneSystem.GetComponentsInChildren<ParticleSystem>();
      foreach (ParticleSystem ps in systems) {
        this.SetParticleSystemProperties(ps, parallaxTransformParent, parallaxTransform);
      }

      // Clean Up Particles
      particle.AddComponent<WaitAndDestroyParticleSystem>();

      // Change our copied system's MAIN stop action
      ParticleSystem.MainModule main = cloneSystem.main;
      // This runs after the loop set every stop action to None, so only the root ends with
      // Callback.
      main.stopAction = ParticleSystemStopAction.Callback;

      // Change Particles' anchor parent
      Layer childLayer = particle.GetComponent<Layer>();
      if (childLayer == null)
        Debug.Log("WARNING: Particle object must have a layer!");
      // Each time the copy's layer changes depth, its live particles are moved to that depth.
      childLayer.OnDepthDidChange += (Layer l) => {
        SetDepth(cloneSystem, l.Transform.position.z);
      };

      Layer parentLayer = objectTransform.GetComponent<Layer>();
      if (parentLayer == null)
        Debug.Log("WARNING: Particles' parent must have a layer!");
      // Adding the child to this object's layer ties the particles' depth to it.
      parentLayer.Add(childLayer);

      // Return
      return cloneSystem;
    }

    private void SetParticleSystemProperties(ParticleSystem ps, ParallaxTransform parallaxTransformParent, Transform simSpace) {
      ParticleSystem.MainModule main = ps.main;
      main.stopAction = ParticleSystemStopAction.None;
      main.simulationSpace = ParticleSystemSimulationSpace.Custom;
      // A ParallaxTransform found on or above this object wins over the passed fallback space.
      main.customSimulationSpace = parallaxTransformParent != null ? parallaxTransformParent.transform : simSpace;
    }

    private void SetDepth(ParticleSystem ps, float z) {
      if (ps == null)
        return;

      // The buffer is sized to maxParticles; GetParticles returns how many entries n are alive.
      ParticleSystem.Particle[] particles = new ParticleSystem.Particle[ps.main.maxParticles];
      int n = ps.GetParticles(particles);

      // World depth is turned into simulation-space depth. For example, a layer z of 5 and a space
      // z of 2 give particles a z of 3.
      var trueZ = z - ps.main.customSimulationSpace.position.z;

      for (int i = 0; i < n; i++) {
        Vector3 position = particles[i].position;
        position.z = trueZ;
        particles[i].position = position;
      }

      // Only the first n entries are written back, so dead slots are ignored.
      ps.SetParticles(particles, n);
    }

    private void OnUnsocketed(Socket socket, Socketable socketable) {
      if (CurrentSystem != null) {
        // On detach, the running copy stays with the socket instead of following the object, and
        // its layer joins the socket's layer.
        CurrentSystem.transform.parent = socket.transform;
        socket.Layer.Add(CurrentSystem.gameObject.GetComponent<Layer>());
      }
    }

    private void OnSocketed(Socket socket, Socketable socketable) {
      if (CurrentSystem && CurrentSystem.isEmitting) {
        // Remaining time is clamped at zero. For example, a duration of 5 and a time of 3.5 leave
        // 1.5.
        var remainingTime = Mathf.Max(0f, (CurrentSystem.main.duration - CurrentSystem.time));
        if (remainingTime > 0f) {
          var oldSystems = CurrentSystem.GetComponentsInChildren<ParticleSystem>();
          
          // The new copy is parented under this object again, so the effect follows it after
          // attaching.
          CurrentSystem = NewParticles();
          var newSystems = CurrentSystem.GetComponentsInChildren<ParticleSystem>();

          // Old and new systems are paired by their order in the hierarchy. Unmatched extras on
          // either side are left as they are.
          for (int i = 0; i < oldSystems.Length && i < newSystems.Length; i++) {
            ParticleSystem oldSystem = oldSystems[i];
            ParticleSystem newSystem = newSystems[i];
            ParticleSystem.MainModule main = newSystem.main;
            // Each new system runs only for its old partner's leftover time, then that old system
            // is stopped.
            main.duration = Mathf.Max(0f, oldSystem.main.duration - oldSystem.time);
            newSystem.Play();
            oldSystem.Stop();
          }
        }
      }
    }
  }
}
