// Stand-in for Unity's UnityEngine.TextureFormat (engine not available here), with Unity's numbers.
namespace UnityEngine
{
	public enum TextureFormat
	{
		RGB24 = 3,
		RGBA32 = 4,
	}
}
