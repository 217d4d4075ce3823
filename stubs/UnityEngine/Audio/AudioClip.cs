// Stand-in for Unity's UnityEngine.AudioClip (engine not available here): a blank sound with its name.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
	}
}
