/*
 * Serializable asset that pairs one audio animation with one mesh animation, each behind a
 * property whose setter writes the field only when the new value differs from the stored one.
 */
using UnityEngine;
using CalterelAudio;
using CalterelMesh;

namespace BelraVio {
public class CompositeAnimation : ScriptableObject {

  [SerializeField] protected AudioAnimation m_AudioAnimation;
  public AudioAnimation AudioAnimation {
    get{
      return m_AudioAnimation;
    }
    set{
      if( m_AudioAnimation != value ) {
        m_AudioAnimation = value;
      }
    }
  }

  [SerializeField] protected MeshAnimation m_MeshAnimation;
  public MeshAnimation MeshAnimation {
    get{
      return m_MeshAnimation;
    }
    set{
      if( m_MeshAnimation != value ) {
        m_MeshAnimation = value;
      }
    }
  }
}
}
