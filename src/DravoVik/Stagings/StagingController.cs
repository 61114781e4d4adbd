/*
 * Picks one Staging at random among its children, places the parallax projector offset from it,
 * and later pans the view onto it. InitStagings attaches pieces for every staging and positions
 * the projector. PresentStaging acts only once: it starts the chosen staging's reactors and a
 * coroutine that pushes the pan velocity leftward each frame. The push stops when the user grabs
 * the view or the speed reaches the value needed to glide onto the staging.
 */
using System.Collections;
using UnityEngine;

using DravoVik.Panning;

namespace DravoVik.Stagings {
  public class StagingController : MonoBehaviour {
    private bool DidPresent { get; set; }

    [SerializeField] private PanController m_PanController;

    [Range(0f, 10f)]
    [SerializeField] float m_PanDistance;
    [Range(0f, 1f)]
    [SerializeField] float m_PanForce;

    private Staging[] m_Stagings;
    private Staging m_SelectedStaging;

    private PanController PanController {
      get {
        return m_PanController;
      }
    }

    private Vector2 PanForce {
      get {
        return m_PanForce * Vector2.left;
      }
    }

    private Parallax.ParallaxProjector ParallaxProjector {
      get {
        return PanController.ParallaxTransform.Projector;
      }
    }

    private Staging SelectedStaging {
      get {
        // The random choice is made on first access and kept, so every later call sees the same
        // staging.
        m_SelectedStaging = m_SelectedStaging ?? SelectRandomStaging();
        return m_SelectedStaging;
      }
    }

    public Staging[] Stagings {
      get {
        m_Stagings = m_Stagings ?? GetComponentsInChildren<Staging>();
        return m_Stagings;
      }
    }

    private IEnumerator UpdatePan() {
      while (
        !PanController.Dragger.IsGrabbed &&
        PanController.Moveable.Velocity.sqrMagnitude <
        CalculatePanVelocity(SelectedStaging).sqrMagnitude
      ) {
        PanController.Moveable.Velocity += PanForce;
        yield return null;
      }

      PanController.Moveable.Velocity = CalculatePanVelocity(SelectedStaging);
    }

    public void InitStagings() {
      foreach (Staging staging in Stagings) {
        staging.AttachPieces();
      }

      PositionProjector(SelectedStaging);

      Debug.Log(SelectedStaging);
    }

    public void PresentStaging() {
      if (!DidPresent) {
        DidPresent = true;
        SelectedStaging.StartReactors();
        StartCoroutine(UpdatePan());
      }
    }

    private void PositionProjector(Staging staging) {
      ParallaxProjector.ParallaxPosition =
        SelectedStaging.ProjectorPosition +
        m_PanDistance * Vector2.left;
    }

    private Vector2 CalculatePanVelocity(Staging staging) {
      Vector2 position = ParallaxProjector.ParallaxPosition;
      Vector2 delta = position - staging.ProjectorPosition;

      float damping = PanController.Damper.Damping;
      float motionScale = PanController.Dragger.MotionScale;
      // Right after InitStagings, delta is m_PanDistance to the left, matching the leftward
      // PanForce; e.g. pan distance 10, motion scale 1 and damping 0.9 give 10 × 1 × 0.9 / 0.1 =
      // 90 to the left.
      return delta * motionScale * damping / (1f - damping);
    }

    private Staging SelectRandomStaging() {
      return Stagings[Random.Range(0, Stagings.Length)];
    }
  }
}
