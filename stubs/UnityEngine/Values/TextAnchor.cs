// Stand-in for Unity's UnityEngine.TextAnchor (engine not available here).
namespace UnityEngine
{
	public enum TextAnchor
	{
		UpperLeft = 0,
	}
}
