// Stand-in for Unity's UnityEngine.YieldInstruction (engine not available here): base of what a coroutine may yield.
namespace UnityEngine
{
	public class YieldInstruction
	{
	}
}
