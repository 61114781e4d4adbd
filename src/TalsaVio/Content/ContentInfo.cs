using UnityEngine;

namespace TalsaVio.Content {
/// <summary>
/// Asset describing a content pack: the project navigator calls its hooks around activating the
/// pack, and its tag table holds the pack's own layer names.
/// </summary>
public class ContentInfo : ScriptableObject {

  [SerializeField] TagManager m_TagManager = new TagManager();
  public TagManager TagManager {
    get { return m_TagManager; }
  }

  public virtual void OnProjectNavigatorWillActivateContent() {
  }

  public virtual void OnProjectNavigatorDidDeactivateContent() {
  }

}
}
