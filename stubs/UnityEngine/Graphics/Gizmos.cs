// Stand-in for Unity's UnityEngine.Gizmos (engine not available here): gizmos are drawn in the editor's scene view only.
namespace UnityEngine
{
	public sealed class Gizmos
	{
		public static void DrawWireCube(Vector3 center, Vector3 size)
		{
			// No editor scene view here: nothing to draw on.
		}
	}
}
