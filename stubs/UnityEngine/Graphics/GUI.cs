// Stand-in for Unity's UnityEngine.GUI (engine not available here).
namespace UnityEngine
{
	public class GUI
	{
		public static void Label(Rect position, string text, GUIStyle style)
		{
			// No renderer here: an immediate-mode label has nowhere to appear.
		}
	}
}
