// Stand-in for Unity's UnityEngine.Camera (engine not available here).
namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		// The game is one screen-space canvas: world units are screen pixels.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return position;
		}
	}
}
