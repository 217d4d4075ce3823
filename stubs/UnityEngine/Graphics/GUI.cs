// Stand-in for Unity's UnityEngine.GUI (engine not available here): no renderer; it records the labels drawn each frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUI
	{
		internal static readonly List<string> s_labels = new List<string>();

		public static void Label(Rect position, string text, GUIStyle style)
		{
			s_labels.Add(text);
		}
	}
}
