/*
 * Pauses layer registration through the static Layer.IsLayerRegistrationDisabled flag while this
 * object's scene is covered or a navigation is busy. Its scene leaving disables registration, and
 * its scene returning re-enables it and refreshes each root layer's tree. The static
 * project-navigator hooks toggle the same flag but do no refresh.
 */
using UnityEngine;
using CalterelNavigation;

namespace TalsaVio.Depth {
public class LayerRootHelper : MonoBehaviour {
	[Tooltip("Probably only one, in your Layers object")]
	[SerializeField] Layer[] m_RootLayers;
  SceneController m_SceneController;
  /// <summary>
  /// Looked up on the nearest ancestor and cached; the search repeats on each access while none is
  /// found.
  /// </summary>
  SceneController SceneController {
    get{
      if( !m_SceneController ) {
        m_SceneController = GetComponentInParent<SceneController>();
      }
      return m_SceneController;
    }
  }

  /// <summary>
  /// Unity's editor reset hook fills the roots with the Layer on the hierarchy root's child named
  /// Layers, and leaves the array alone if either is missing.
  /// </summary>
  public void Reset() {
    Transform rootLayersTransform = transform.root.Find("Layers");
    if( rootLayersTransform ) {
      Layer rootLayer = rootLayersTransform.GetComponent<Layer>();
      if( rootLayer ) {
	  		m_RootLayers = new Layer[] {rootLayer};
      }
    }
  }

	public static void OnProjectNavigatorWillActivateContent() {
		Layer.IsLayerRegistrationDisabled = true;
	}

	public static void OnProjectNavigatorDidDeactivateContent() {
		Layer.IsLayerRegistrationDisabled = false;
	}

  void Awake() {
    Register();

    if( SceneNavigator.Instance && SceneNavigator.Instance.IsBusy ) {
      DisableCascadingUpdates();
    }
  }

  void OnDestroy() {
    Deregister();
  }

  void Register() {
    // Removing first keeps the handlers from being attached twice if Register runs again.
    Deregister();
    if( SceneNavigator.Instance ) {
      SceneNavigator.Instance.OnSceneWillTransitionOut += OnSceneWillTransitionOut;
      SceneNavigator.Instance.OnSceneWillTransitionIn += OnSceneWillTransitionIn;
    }
  }

  void Deregister() {
    if( SceneNavigator.Instance ) {
      SceneNavigator.Instance.OnSceneWillTransitionOut -= OnSceneWillTransitionOut;
      SceneNavigator.Instance.OnSceneWillTransitionIn -= OnSceneWillTransitionIn;
    }
  }

  void OnSceneWillTransitionOut(SceneController sceneController, SceneTransition sceneTransition) {
    if( SceneController == sceneController ) {
      // Defer resume cascadeing -- the scene that pushes us out is still active and might make layer changes
      DisableCascadingUpdates();
    }
  }
  void OnSceneWillTransitionIn(SceneController sceneController, SceneTransition sceneTransition) {
    if( SceneController == sceneController ) {
      EnableCascadingUpdates();
    }
  }

  void DisableCascadingUpdates() {
    Layer.IsLayerRegistrationDisabled = true;
  }

  void EnableCascadingUpdates() {
    // Refresh runs only when the flag was set, so a repeated transition-in does nothing; the flag
    // is static, so another helper clearing it first skips this refresh.
    if( Layer.IsLayerRegistrationDisabled ) {
      Layer.IsLayerRegistrationDisabled = false;

      foreach( Layer rootLayer in m_RootLayers ) {
        if( rootLayer ) {
          Layer.RefreshTree(rootLayer);
        }
      }
    }
  }

}
}
