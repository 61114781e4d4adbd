using UnityEngine;

namespace DravoVik.Effects
{
  /// <summary>
  /// Destroys a particle clone's object once its system has stopped. The system's stop action must
  /// be Callback, which sends OnParticleSystemStopped.
  /// </summary>
  public class WaitAndDestroyParticleSystem : MonoBehaviour
  {
    private void OnParticleSystemStopped() {
      Destroy(gameObject);
    }
  }
}
