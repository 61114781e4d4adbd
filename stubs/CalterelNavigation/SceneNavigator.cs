// Stand-in for the navigation library: swaps one scene for another over a few frames.
using System;
using System.Collections;
using UnityEngine;

namespace CalterelNavigation
{
    /// <summary>
    /// Brings scenes in one at a time. The outgoing scene is told it will go out and stays,
    /// covered, for half a second; then it is unloaded (its root object destroyed), the new scene
    /// is loaded and told it will come in, and half a second later the transition is over and it
    /// is told it did. IsBusy is true meanwhile, and a request made then is ignored.
    /// </summary>
    public class SceneNavigator : MonoBehaviour
    {
        static SceneNavigator s_Instance;
        public static SceneNavigator Instance => s_Instance;

        SceneController m_Scene;

        public bool IsBusy { get; private set; }

        public event Action<SceneController, SceneTransition> OnSceneWillTransitionOut;
        public event Action<SceneController, SceneTransition> OnSceneWillTransitionIn;

        /// <summary>
        /// Replaces the current scene with the one loadScene builds (as loading a scene would);
        /// loadScene returns the new scene's controller.
        /// </summary>
        public void NavigateToScene(Func<SceneController> loadScene)
        {
            if (IsBusy) return;
            StartCoroutine(Navigate(loadScene, new SceneTransition()));
        }

        IEnumerator Navigate(Func<SceneController> loadScene, SceneTransition transition)
        {
            IsBusy = true;
            SceneController outgoing = m_Scene;
            if (outgoing)
            {
                Host.Report("navigation: " + outgoing.name + " out");
                outgoing.OnSceneWillTransitionOut(outgoing, transition);
                OnSceneWillTransitionOut?.Invoke(outgoing, transition);
            }
            yield return Wait();

            if (outgoing) DestroyImmediate(outgoing.transform.root.gameObject);
            m_Scene = loadScene();
            Host.Report("navigation: " + m_Scene.name + " in");
            m_Scene.OnSceneWillTransitionIn(m_Scene, transition);
            OnSceneWillTransitionIn?.Invoke(m_Scene, transition);
            yield return Wait();

            IsBusy = false;
            m_Scene.OnSceneDidTransitionIn(m_Scene, transition);
        }

        static IEnumerator Wait()
        {
            for (float end = Time.time + 0.5f; Time.time < end; ) yield return null;
        }

        void Awake()
        {
            s_Instance = this;
            DontDestroyOnLoad(this);
        }
    }
}
