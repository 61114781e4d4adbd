/*
 * Waits a set delay and then tells the rig of the piece attached at this mapping to play its face
 * reaction. While enabled, it listens to the PieceAttacher found among its parents. From that
 * attacher it records the piece whose attach event names this object's own PieceSocketMapping.
 * StartReactor launches a coroutine that stops early if no piece was recorded or no
 * TriggerRigReaction is found for it, so the piece must be attached before the reactor starts.
 */
using System.Collections;
using DravoVik.Pieces;
using UnityEngine;

namespace DravoVik.Stagings {
  [RequireComponent(typeof(PieceSocketMapping))]
  public class StagedPieceFaceReactor : MonoBehaviour {
    [Range(0f, 10f)]
    [SerializeField] private float m_Delay;

    private PieceAttacher m_Attacher;
    private PieceSocketMapping m_Mapping;

    public void StartReactor() {
      StartCoroutine(TriggerDelayedFaceReaction());
    }

    private PieceAttacher Attacher {
      get {
        m_Attacher = m_Attacher ?? GetComponentInParent<PieceAttacher>();
        return m_Attacher;
      }
    }

    private PieceSocketMapping Mapping {
      get {
        m_Mapping = m_Mapping ?? GetComponent<PieceSocketMapping>();
        return m_Mapping;
      }
    }

    private IPiece Piece { get; set; }

    private void OnEnable() {
      SubscribeToAttacher(Attacher);
    }

    private void OnDisable() {
      UnsubscribeFromAttacher(Attacher);
    }

    private void OnAttach(PieceSocketMapping mapping, IPiece piece) {
      if (Mapping == mapping) {
        Piece = piece;
      }
    }

    private void SubscribeToAttacher(PieceAttacher attacher) {
      // Removing first keeps the handler from being added twice if subscribing runs again.
      UnsubscribeFromAttacher(attacher);

      if (attacher) {
        attacher.OnDidAttach += OnAttach;
      }
    }

    private void UnsubscribeFromAttacher(PieceAttacher attacher) {
      if (attacher) {
        attacher.OnDidAttach -= OnAttach;
      }
    }

    private IEnumerator TriggerDelayedFaceReaction() {
      if (Piece == null) yield break;
      TriggerRigReaction trigger = TriggerRigReaction.FindInstance(Piece);
      if (!trigger) yield break;

      float time = 0f;
      // Counts each frame's time while yielding per frame, so the wait is m_Delay seconds.
      while (time <= m_Delay) {
        time += UnityEngine.Time.deltaTime;
        yield return null;
      }

      trigger.TriggerFaceReaction();
    }
  }
}
