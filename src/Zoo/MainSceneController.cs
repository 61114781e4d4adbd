/*
 * After the scene has transitioned in, this controller points the child HomeButton's action at
 * navigating back to the project through the ProjectNavigator singleton. It does nothing if either
 * one is absent.
 */
using System;
using TalsaVio;
using TalsaVio.Project;
using CalterelNavigation;

namespace Zoo
{
	public class MainSceneController : SceneController
	{
		public MainSceneController() { }

		public override void OnSceneDidTransitionIn(SceneController sceneController, SceneTransition transition)
		{
			var homeButton = GetComponentInChildren<HomeButton>();
			if (homeButton)
			{
				homeButton.Action = OnHomeButtonClick;
			}
		}

		public void OnHomeButtonClick()
		{
			if (ProjectNavigator.Instance)
			{
				ProjectNavigator.Instance.NavigateToProject();
			}
		}
	}
}
