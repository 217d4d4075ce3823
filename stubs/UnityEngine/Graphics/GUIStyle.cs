// Stand-in for Unity's UnityEngine.GUIStyle (engine not available here).
namespace UnityEngine
{
	public sealed class GUIStyle
	{
		public TextAnchor alignment { get; set; }
		public int fontSize { get; set; }
		public GUIStyleState normal { get; set; } = new GUIStyleState();
	}
}
