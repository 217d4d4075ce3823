using UnityEngine;

namespace CoreFramework
{
	/// <summary>
	/// Root view of a scene, driven by the scene's SceneController
	/// </summary>
	public abstract class SceneView : MonoBehaviour
	{
	}
}
