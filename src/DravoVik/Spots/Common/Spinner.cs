using UnityEngine;
using DravoVik.Core;

namespace DravoVik.Spots.Common {

/// <summary>
/// The spinning part of a fan or wheel: its rotatable, its grab handle and the camera that turns
/// touches into world points. A <see cref="SpinnerDriver"/> turns it.
/// </summary>
public class Spinner : MonoBehaviour {

  [SerializeField] private Camera m_Camera;
  [SerializeField] private Rotatable m_Rotatable;
  [SerializeField] private Grabbable m_Grabbable;

  /// <summary>Falls back to the main camera.</summary>
  public Camera Camera {
    get {
      m_Camera = m_Camera ?? Camera.main;
      return m_Camera;
    }
  }

  public Rotatable Rotatable {
    get {
      m_Rotatable = m_Rotatable ?? GetComponentInChildren<Rotatable>();
      return m_Rotatable;
    }
  }

  public Grabbable Grabbable {
    get {
      m_Grabbable = m_Grabbable ?? GetComponentInChildren<Grabbable>();
      return m_Grabbable;
    }
  }

  /// <summary>The spin centre; touches and pushes are measured around it.</summary>
  public Transform Transform { get { return transform; } }

}
} // namespace DravoVik.Spots.Common
