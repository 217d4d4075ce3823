/*
 * Base for the controllers of a scene's main view: it fetches the scene, audio and input services
 * when built. Once a subclass registers the back button, a press plays the exit sound and switches
 * to the exit scene, and the listener is removed on dispose.
 */
using FrameworkOverlay;

namespace CoreFramework
{
	/// <summary>
	/// Controller of a scene's main view: the device's back button leaves for the exit scene
	/// </summary>
	public abstract class SceneController : Controller
	{
		protected SceneService m_sceneService;
		protected AudioService m_audioService;

		private InputService m_inputService;
		private string m_exitScene;

		public SceneController(LocalDirector localDirector, SceneView sceneView, string sceneName = null)
			: base(localDirector)
		{
			m_sceneService = GlobalDirector.Service<SceneService>();
			m_audioService = GlobalDirector.Service<AudioService>();
			m_inputService = GlobalDirector.Service<InputService>();
			m_exitScene = sceneName;
		}

		public void SetExitScene(string sceneName)
		{
			m_exitScene = sceneName;
		}

		public override void OnDispose()
		{
			UnregisterBackButton();
		}

		protected void RegisterBackButton()
		{
			m_inputService.AddBackButtonListener(OnBackButtonPressed);
		}

		protected void UnregisterBackButton()
		{
			m_inputService.RemoveBackButtonListener(OnBackButtonPressed);
		}

		private void OnBackButtonPressed()
		{
			// With no exit scene set, either from the constructor or from SetExitScene, the press
			// does nothing.
			if (!string.IsNullOrEmpty(m_exitScene))
			{
				m_audioService.PlaySFX(AudioIdentifiers.k_exitMenu);
				m_sceneService.SwitchToScene(m_exitScene);
			}
		}
	}
}
