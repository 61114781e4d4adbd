/*
 * Sets up and runs a playset scene. Awake silences three audio switches and caps the frame rate
 * before base setup. Start initializes and presents the stagings, then turns audio back on. Each
 * LateUpdate ticks the rig, spot and socket drivers and then the pan, skipping any manager or
 * controller that is absent. Transitions fade music in and wire the home button, whose click fades
 * music out and navigates to the project.
 */
using UnityEngine;
using TalsaVio;
using CalterelNavigation;
using DravoVik.Audio;
using DravoVik.Panning;
using DravoVik.Rigs;
using DravoVik.Sockets;
using DravoVik.Spots;
using DravoVik.Stagings;

namespace DravoVik.Scene
{
	/// <summary>
	/// Playset scene controller.
	/// </summary>
	public class PlaysetSceneController : SceneController
	{
		/// <summary>
		/// Filled on first use from children; stays null and is searched again on later accesses if
		/// no child has one.
		/// </summary>
		private PanController m_PanController;
		private StagingController m_StagingController;

		public override void OnSceneWillTransitionIn (SceneController sceneController, SceneTransition transition)
		{
			MusicManager.Instance.FadeIn ();
		}

		public override void OnSceneDidTransitionIn (SceneController sceneController, SceneTransition transition)
		{
			// Wired only after the transition finishes; with no HomeButton child the scene has no
			// home action.
			HomeButton homeButton = GetComponentInChildren<HomeButton> ();
			if (homeButton) {
				homeButton.Action = OnHomeButtonClick;
				homeButton.Show ();
			}
		}

		public void OnHomeButtonClick ()
		{
			// Without a navigator the click does nothing, and the music keeps playing.
			if (TalsaVio.Project.ProjectNavigator.Instance) {
				MusicManager.Instance.FadeOut ();
				TalsaVio.Project.ProjectNavigator.Instance.NavigateToProject ();
			}
		}

		private PanController PanController {
			get {
				m_PanController = m_PanController ?? GetComponentInChildren<PanController>();
				return m_PanController;
			}
		}

		private StagingController StagingController {
			get {
				m_StagingController = m_StagingController ?? GetComponentInChildren<StagingController>();
				return m_StagingController;
			}
		}

		#region MonoBehaviour

		protected override void Awake ()
		{
			Application.targetFrameRate = 60;
			// Cleared before base.Awake so audio stays off until Start has finished staging setup.
			AudioOnEnable.IsEnabled = false;
			MusicManager.IsEnabled = false;
			SocketAudio.IsEnabled = false;

			base.Awake ();
		}

		private void Start ()
		{
			InitStagings ();

			// Start audio after stagings are initialized.
			AudioOnEnable.IsEnabled = true;
			MusicManager.IsEnabled = true;
			SocketAudio.IsEnabled = true;
		}

		private void LateUpdate ()
		{
			// Runs after every Update in the frame, in the order rigs, spots, sockets, pan.
			UpdateRigs ();
			UpdateSpots ();
			UpdateSockets ();
			UpdatePan ();
		}

		#endregion

		#region init & update

		private void InitStagings ()
		{
			// With no StagingController nothing is presented, but Start still re-enables audio.
			if (StagingController) {
				StagingController.InitStagings ();
				StagingController.PresentStaging ();
			}
		}

		private void UpdatePan ()
		{
			if (PanController) {
				PanController.UpdatePan ();
			}
		}

		private void UpdateRigs ()
		{
			if (RigManager.Instance) {
				RigManager.Instance.UpdateRigs ();
			}
		}

		private void UpdateSpots ()
		{
			if (SpotManager.Instance) {
				SpotManager.Instance.UpdateDrivers ();
			}
		}

		private void UpdateSockets ()
		{
			if (SocketManager.Instance) {
				SocketManager.Instance.UpdateDrivers ();
			}
		}

		#endregion
	}
}
