using System;
using System.Collections.Generic;
using UnityEngine;

namespace TalsaVio.Depth {
/// <summary>
/// A node of the depth-ordering tree. Child layers are kept in drawing order, later ones in front.
/// Rank is a layer's place in a walk of its whole tree (parent before children, children in
/// order), and its world z is the root's z minus Rank * DepthSpacing, so a higher rank is nearer
/// the camera. A layer registers with the nearest layer above it when enabled.
/// </summary>
public class Layer : MonoBehaviour {

  const float DepthSpacing = 0.01f;

  static bool s_IsLayerRegistrationDisabled;
  /// <summary>
  /// While set, enabled layers do not register with their parent, and tree changes do not
  /// recompute depths; RefreshTree catches a tree up afterwards.
  /// </summary>
  public static bool IsLayerRegistrationDisabled {
    get { return s_IsLayerRegistrationDisabled; }
    set { s_IsLayerRegistrationDisabled = value; }
  }

  /// <summary>
  /// Registers each active layer under root that is not yet with its nearest layer above (after
  /// the ones already there, in hierarchy order), then recomputes the tree's depths.
  /// </summary>
  public static void RefreshTree(Layer root) {
    foreach( Layer layer in root.GetComponentsInChildren<Layer>() ) {
      if( layer != root ) {
        layer.Register();
      }
    }
    root.UpdateTree();
  }

  public event Action<Layer> OnDepthDidChange;

  readonly List<Layer> m_Children = new List<Layer>();
  Layer m_Parent;
  int m_Rank;
  float m_Depth = float.NaN;

  Transform m_Transform;
  public Transform Transform {
    get {
      m_Transform = m_Transform ?? transform;
      return m_Transform;
    }
  }

  /// <summary>
  /// Place in drawing order across the whole tree; a higher rank is in front.
  /// </summary>
  public int Rank {
    get { return m_Rank; }
  }

  Layer Root {
    get {
      Layer root = this;
      while( root.m_Parent ) {
        root = root.m_Parent;
      }
      return root;
    }
  }

  public void Add(Layer child) {
    Insert(m_Children.Count, child);
  }

  /// <summary>
  /// Index 0 is behind the other children. A child already in a tree is moved, and its transform
  /// is put under this layer's transform.
  /// </summary>
  public void Insert(int index, Layer child) {
    // Linked before re-parenting, so an OnEnable that the move causes finds it registered.
    Link(index, child);
    child.Transform.SetParent(Transform);
    UpdateTree();
  }

  public void Remove(Layer child) {
    if( m_Children.Remove(child) ) {
      child.m_Parent = null;
      UpdateTree();
      child.UpdateTree();
    }
  }

  public int IndexOf(Layer child) {
    return m_Children.IndexOf(child);
  }

  void Link(int index, Layer child) {
    if( child.m_Parent ) {
      child.m_Parent.m_Children.Remove(child);
    }
    m_Children.Insert(Math.Clamp(index, 0, m_Children.Count), child);
    child.m_Parent = this;
  }

  void Register() {
    Layer parent = Transform.parent ? Transform.parent.GetComponentInParent<Layer>() : null;
    if( parent && parent != m_Parent ) {
      parent.Link(parent.m_Children.Count, this);
    }
  }

  void UpdateTree() {
    if( !IsLayerRegistrationDisabled ) {
      Layer root = Root;
      root.UpdateDepth(0, root.Transform.position.z);
    }
  }

  // Sets this layer's rank and z, then its children's after it; returns the last rank used.
  int UpdateDepth(int rank, float rootDepth) {
    m_Rank = rank;
    float depth = rootDepth - rank * DepthSpacing;
    float offset = depth - Transform.position.z;
    if( offset != 0f ) {
      Vector3 localPosition = Transform.localPosition;
      localPosition.z += Transform.parent ? Transform.parent.InverseTransformVector(offset * Vector3.forward).z : offset;
      Transform.localPosition = localPosition;
    }
    if( depth != m_Depth ) {
      m_Depth = depth;
      if( OnDepthDidChange != null ) {
        OnDepthDidChange(this);
      }
    }
    foreach( Layer child in m_Children ) {
      rank = child.UpdateDepth(rank + 1, rootDepth);
    }
    return rank;
  }

  #region MonoBehaviour

  void OnEnable() {
    if( !IsLayerRegistrationDisabled ) {
      Register();
      UpdateTree();
    }
  }

  // Leaves the tree without a recompute: the remaining layers keep their order.
  void OnDestroy() {
    if( m_Parent ) {
      m_Parent.m_Children.Remove(this);
    }
  }

  #endregion

}
}
