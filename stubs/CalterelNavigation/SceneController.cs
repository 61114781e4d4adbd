// Stand-in for the navigation library: the root controller of a scene, told of each transition.
using UnityEngine;

namespace CalterelNavigation
{
    /// <summary>
    /// Sits at a scene's root; the SceneNavigator calls its hooks as the scene transitions out and
    /// in, passing the scene that transitions (this one) and the transition.
    /// </summary>
    public class SceneController : MonoBehaviour
    {
        protected virtual void Awake() { }

        public virtual void OnSceneWillTransitionOut(SceneController sceneController, SceneTransition transition) { }

        public virtual void OnSceneWillTransitionIn(SceneController sceneController, SceneTransition transition) { }

        public virtual void OnSceneDidTransitionIn(SceneController sceneController, SceneTransition transition) { }
    }
}
