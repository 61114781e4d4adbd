using System;
using System.Collections;
using UnityEngine;
using CalterelNavigation;
using TalsaVio.Content;

namespace TalsaVio.Project {
/// <summary>
/// The app-level navigator: opens a content pack's scene, telling the pack first, and goes back to
/// the hub (project) scene, telling the pack once the hub is in.
/// </summary>
public class ProjectNavigator : MonoBehaviour {

  static ProjectNavigator s_Instance;
  public static ProjectNavigator Instance {
    get { return s_Instance; }
  }

  ContentInfo m_ContentInfo;

  /// <summary>
  /// Builds the hub scene and returns its controller (what loading the project scene does).
  /// </summary>
  public Func<SceneController> ProjectScene { get; set; }

  /// <summary>
  /// Activates the pack, then brings in its scene, built by loadScene during the transition.
  /// </summary>
  public void NavigateToContent(ContentInfo contentInfo, Func<SceneController> loadScene) {
    m_ContentInfo = contentInfo;
    contentInfo.OnProjectNavigatorWillActivateContent();
    SceneNavigator.Instance.NavigateToScene(loadScene);
  }

  public void NavigateToProject() {
    StartCoroutine(NavigateToProjectAsync());
  }

  IEnumerator NavigateToProjectAsync() {
    ContentInfo contentInfo = m_ContentInfo;
    m_ContentInfo = null;
    SceneNavigator.Instance.NavigateToScene(ProjectScene);
    while( SceneNavigator.Instance.IsBusy ) {
      yield return null;
    }
    if( contentInfo ) {
      contentInfo.OnProjectNavigatorDidDeactivateContent();
    }
  }

  #region MonoBehaviour

  void Awake() {
    s_Instance = this;
    DontDestroyOnLoad(this);
  }

  #endregion

}
}
