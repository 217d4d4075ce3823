// Stand-in for Unity's UnityEngine.Coroutine (engine not available here): a running routine (see Coroutines for how it runs).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait
		{
			None,
			NextFrame,
			Seconds,
			EndOfFrame,
			Routine,
			Operation
		}

		internal readonly MonoBehaviour m_owner;
		internal readonly IEnumerator m_routine;
		internal bool m_done;
		internal Wait m_wait;
		internal int m_resumeFrame;
		internal double m_resumeTime;
		internal AsyncOperation m_operation;
		internal Coroutine m_child;           // the nested routine it started from a yielded IEnumerator
		internal List<Coroutine> m_waiters;   // routines waiting for this one to end

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_owner = owner;
			m_routine = routine;
		}
	}
}
