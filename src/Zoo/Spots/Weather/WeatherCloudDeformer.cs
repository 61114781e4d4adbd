/*
 * Bends and stretches the cloud's meshes from two springs. Each update applies the rotation and
 * stretch springs, then gives every BendyMesh the stretchable's scale and a bend of rotation
 * degrees over length. Only after that are all the BendyDocks updated.
 */
using DravoVik.Core;
using DravoVik.Effects.Bendy;
using UnityEngine;

namespace Zoo.Spots.Weather {
  public class WeatherCloudDeformer : MonoBehaviour {

    [SerializeField] private BendyMesh[] m_BendyMeshes;
    [SerializeField] private BendyDock[] m_BendyDocks;

    private RotationSpring m_RotationSpring;
    private StretchSpring m_StretchSpring;

    public void UpdateDeformer() {
      RotationSpring.ApplySpring();
      StretchSpring.ApplySpring();
      foreach (BendyMesh bendyMesh in BendyMeshes) {
        bendyMesh.Transform.localScale = Stretchable.Transform.localScale;
        bendyMesh.BendAmount = Rotatable.Degrees / Rotatable.Length;
      }
      foreach (BendyDock bendyDock in BendyDocks) {
        bendyDock.UpdateDock();
      }
    }

    /// <summary>
    /// Reads the field directly, so it relies on RotationSpring having been fetched first, which
    /// UpdateDeformer does before this is read.
    /// </summary>
    private Rotatable Rotatable { get { return m_RotationSpring.Rotatable; } }

    private RotationSpring RotationSpring {
      get {
        m_RotationSpring = m_RotationSpring ?? GetComponentInChildren<RotationSpring>();
        return m_RotationSpring;
      }
    }
    private Stretchable Stretchable { get { return StretchSpring.Stretchable; } }

    private StretchSpring StretchSpring {
      get {
        m_StretchSpring = m_StretchSpring ?? GetComponentInChildren<StretchSpring>();
        return m_StretchSpring;
      }
    }
    private BendyMesh[] BendyMeshes { get { return m_BendyMeshes; } }
    private BendyDock[] BendyDocks { get { return m_BendyDocks; } }
  }
}
