// Stand-in for Unity's UnityEngine.GUIStyleState (engine not available here).
namespace UnityEngine
{
	public sealed class GUIStyleState
	{
		public Color textColor { get; set; }
	}
}
