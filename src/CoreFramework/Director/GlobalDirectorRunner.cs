using UnityEngine;

namespace CoreFramework
{
	/// <summary>
	/// The GlobalDirector's object: updates the global services each frame and runs its coroutines
	/// </summary>
	internal sealed class GlobalDirectorRunner : MonoBehaviour
	{
		private void Update()
		{
			GlobalDirector.UpdateServices();
		}
	}
}
