/*
 * Hides its GameObject on wake unless the settings mark a debug build.
 */
using UnityEngine;

namespace FrameworkOverlay
{
    public sealed class DebugComponent : MonoBehaviour
    {
        private void Awake()
        {
            gameObject.SetActive(GameSettings.Instance().m_debugBuild);
        }
    }
}
