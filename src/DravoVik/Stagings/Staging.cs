/*
 * One staged arrangement: it attaches its mapped pieces through the PieceAttacher in its children,
 * starts every face reactor below it, and reports where the parallax projector should sit for it.
 */
using UnityEngine;

namespace DravoVik.Stagings {
  public class Staging : MonoBehaviour {
    private PieceAttacher m_Attacher;
    StagedPieceFaceReactor[] m_Reactors;

    [Range(-150f, 150f)]
    [SerializeField] float m_ProjectorPosition;

    public Vector2 ProjectorPosition {
      get {
        // Only the horizontal axis is used, so a setting of 40 gives (40, 0).
        return m_ProjectorPosition * Vector2.right;
      }
    }

    private PieceAttacher Attacher {
      get {
        m_Attacher = m_Attacher ?? GetComponentInChildren<PieceAttacher>();
        return m_Attacher;
      }
    }

    private StagedPieceFaceReactor[] Reactors {
      get {
        m_Reactors = m_Reactors ?? GetComponentsInChildren<StagedPieceFaceReactor>();
        return m_Reactors;
      }
    }

    public void AttachPieces() {
      Attacher.AttachMappedPieces();
    }

    public void StartReactors() {
      foreach (StagedPieceFaceReactor reactor in Reactors) {
        reactor.StartReactor();
      }
    }
  }
}
