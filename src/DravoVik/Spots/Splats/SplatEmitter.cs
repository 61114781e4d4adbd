using UnityEngine;
using TalsaVio.Depth;
using DravoVik.Proximity;
using DravoVik.Eating;

namespace DravoVik.Spots.Splats {

/// <summary>
/// Emits a <see cref="Splat"/> in the direction of the emitter.
/// </summary>
[RequireComponent(typeof(Layer))]
public class SplatEmitter : MonoBehaviour, IEater, IProximityPoint {

  public void Eat(IEdible edible) {
    foreach (var observer in Observers) {
      observer.OnDidEat(this, edible);
    }
  }

  // Food finds the emitter through the nearest EaterMap above it, while it is enabled.
  private void OnEnable() {
    GetComponentInParent<EaterMap>().AddPoint(this);
  }

  private void OnDisable() {
    GetComponentInParent<EaterMap>().RemovePoint(this);
  }

  #region Components

  private Layer m_Layer;

  private IEatObserver[] m_Observers;

  /// <summary>
  /// The layer is cached once found; RequireComponent keeps one on this object.
  /// </summary>
  public Layer MouthLayer {
    get {
      m_Layer = m_Layer ?? GetComponent<Layer>();
      return m_Layer;
    }
  }

  public Layer SplatLayer {
    get {
      return MouthLayer;
    }
  }

  public Vector2 Position {
    get { return MouthLayer.Transform.position; }
  }

  private IEatObserver[] Observers {
    get {
      // Collects observers on this object and its parents once, so observers added later are not
      // notified.
      m_Observers = m_Observers ?? GetComponentsInParent<IEatObserver>();
      return m_Observers;
    }
  }

  #endregion

}

} // namespace DravoVik.Spots.Splats
