// Stand-in for Unity's UnityEngine.FilterMode (engine not available here); Bilinear is a new texture's mode.
namespace UnityEngine
{
	public enum FilterMode
	{
		Point = 0,
		Bilinear = 1,
	}
}
