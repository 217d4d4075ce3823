// Stand-in for Unity's UnityEngine.WaitForSeconds (engine not available here): resumes the coroutine once Time.time has moved on by the seconds.
namespace UnityEngine
{
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_seconds;

		public WaitForSeconds(float seconds)
		{
			m_seconds = seconds;
		}
	}
}
