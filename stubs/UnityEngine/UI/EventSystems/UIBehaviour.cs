// Stand-in for Unity UI's UnityEngine.EventSystems.UIBehaviour (Unity UI not available here).
using UnityEngine;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake()
		{
			// Unity's UIBehaviour does nothing on Awake: the hook is there for the components deriving from it.
		}

		// UI components require a RectTransform (Unity adds it with the component): an object made with a plain Transform gets one.
		internal RectTransform RequireRectTransform()
		{
			RectTransform rect = transform as RectTransform;
			return rect != null ? rect : gameObject.AddComponent<RectTransform>();
		}
	}
}
