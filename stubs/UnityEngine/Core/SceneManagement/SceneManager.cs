// Stand-in for Unity's UnityEngine.SceneManagement.SceneManager (engine not available here): the host's registered scenes, one at a time.
namespace UnityEngine.SceneManagement
{
	public class SceneManager
	{
		// As Unity: at the next frame every object not kept by DontDestroyOnLoad goes (OnDestroy), then the scene is built.
		public static void LoadScene(string sceneName)
		{
			if (sceneName == null || !Engine.HasScene(sceneName))
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
				return;
			}
			Engine.RequestScene(sceneName);
		}

		// Scenes load one at a time here (LoadScene replaces the loaded one), so any other scene is unloaded already;
		// the loaded one cannot go, as in Unity with the last loaded scene.
		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			if (sceneName == Engine.s_activeScene)
			{
				Debug.LogError("Unloading the last loaded scene " + sceneName + " is not supported. Please use SceneManager.LoadScene() to switch to another scene.");
				return null;
			}
			return new AsyncOperation { m_isDone = true };
		}

		public static Scene GetActiveScene()
		{
			return new Scene(Engine.s_activeScene);
		}
	}
}
