using System;
using UnityEngine;

namespace TalsaVio.Content {
/// <summary>
/// A content pack's tag table: Layers[i] is the name of layer i.
/// </summary>
[Serializable]
public class TagManager {

  [SerializeField] string[] m_Layers = new string[0];
  public string[] Layers {
    get { return m_Layers; }
  }

}
}
