// Stand-in for Unity's UnityEngine.AsyncOperation (engine not available here): a coroutine yielding it waits until it is done.
namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_isDone;
	}
}
