using System;
using UnityEngine.SceneManagement;

namespace CoreFramework
{
	/// <summary>
	/// Loads and unloads the game's scenes by name
	/// </summary>
	public sealed class SceneService : Service
	{
		public void SwitchToScene(string sceneName, Action callback = null)
		{
			SceneManager.LoadScene(sceneName);

			// The scene is loaded at the start of the next frame
			GlobalDirector.WaitForFrame(callback);
		}

		public void UnloadScene(string sceneName)
		{
			SceneManager.UnloadSceneAsync(sceneName);
		}

		public string GetActiveScene()
		{
			return SceneManager.GetActiveScene().name;
		}
	}
}
