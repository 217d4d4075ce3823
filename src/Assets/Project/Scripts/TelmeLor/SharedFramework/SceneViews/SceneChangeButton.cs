/*
 * Button handler that goes through the SceneService to either unload the active scene or switch to
 * a configured scene.
 */
using CoreFramework;
using FrameworkOverlay;
using UnityEngine;

namespace TelmeLor {
    public sealed class SceneChangeButton : MonoBehaviour
    {
        [SerializeField] private bool m_unloadScene;

        [Tooltip("Change the scene by specifying a name")]
        [SerializeField] private string m_sceneName = string.Empty;

        [Tooltip("Change the scene by specifying a scene enum")]
        [SerializeField] private GameScenes m_sceneEnum = GameScenes.Undefined;

        public void OnSceneChangeTapped()
        {
            // Change scene by enum
            if (m_sceneEnum != GameScenes.Undefined)
            {
                // When the enum is set, it overwrites the serialized name and so takes precedence
                // over it.
                m_sceneName = m_sceneEnum.ToString();
            }

            SceneService sceneService = GlobalDirector.Service<SceneService>();
            // Unloading ignores both the name and the enum.
            if (m_unloadScene)
            {
                sceneService.UnloadScene(sceneService.GetActiveScene());
            }
            else
            {
                sceneService.SwitchToScene(m_sceneName);
            }
        }
    }
}
