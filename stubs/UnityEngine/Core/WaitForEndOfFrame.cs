// Stand-in for Unity's UnityEngine.WaitForEndOfFrame (engine not available here): resumes the coroutine after LateUpdate of the same frame.
namespace UnityEngine
{
	public sealed class WaitForEndOfFrame : YieldInstruction
	{
		public WaitForEndOfFrame()
		{
		}
	}
}
