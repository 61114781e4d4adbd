/*
 * Maps points between a dock's local space and world space with an extra bend. Each local point is
 * turned about the z axis by BendAmount degrees times its local y, with BendAmount read from a
 * BendyMesh on the same object. UpdateDock only raises OnDidUpdate; anchors listening to it then
 * reposition themselves.
 */
using System;
using UnityEngine;

namespace DravoVik.Effects.Bendy
{
  public class BendyDock : MonoBehaviour
  {
    BendyMesh m_BendyMesh;


    public event Action<BendyDock> OnDidUpdate;


    public void UpdateDock()
    {
      NotifyDidUpdate();
    }

    public Vector2 TransformPoint(Vector2 localPoint)
    {
      // The bend is applied in local space before the ordinary transform. With BendAmount 10 and
      // local y 2, the point is turned 20 degrees.
      return Transform.TransformPoint(GetRotationAt(localPoint) * localPoint);
    }
    public Vector2 InverseTransformPoint(Vector2 worldPoint)
    {
      var localPoint = (Vector2)Transform.InverseTransformPoint(worldPoint);
      // The angle comes from the y of the point still carrying the bend, and Vector3.back turns it
      // the opposite way.
      return GetInverseRotationAt(localPoint) * localPoint;
    }

    public Transform Transform
    {
      get { return transform; }
    }
    BendyMesh BendyMesh
    {
      get
      {
        // Cached after the first lookup; TransformPoint and InverseTransformPoint both depend on
        // it.
        m_BendyMesh = m_BendyMesh ?? GetComponent<BendyMesh>();
        return m_BendyMesh;
      }
    }


    void NotifyDidUpdate()
    {
      if (OnDidUpdate != null)
        OnDidUpdate(this);
    }

    Quaternion GetRotationAt(Vector2 localPoint)
    {
      // The angle grows linearly with height, so points at y 0 are not turned at all.
      return Quaternion.AngleAxis(BendyMesh.BendAmount * localPoint.y, Vector3.forward);
    }

    Quaternion GetInverseRotationAt(Vector2 localPoint)
    {
      return Quaternion.AngleAxis(BendyMesh.BendAmount * localPoint.y, Vector3.back);
    }
  }
}
