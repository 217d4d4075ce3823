// Stand-in for Unity's coroutine scheduler (engine not available here): null, WaitForSeconds, WaitForEndOfFrame, nested routines, AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class Coroutines
	{
		private static readonly List<Coroutine> s_running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine coroutine = new Coroutine(owner, routine);
			owner.m_coroutineCount++;
			s_running.Add(coroutine);
			Advance(coroutine);
			return coroutine;
		}

		internal static void Stop(Coroutine coroutine)
		{
			if (coroutine.m_done)
			{
				return;
			}
			coroutine.m_done = true;
			coroutine.m_owner.m_coroutineCount--;
			if (coroutine.m_child != null)
			{
				Stop(coroutine.m_child);
			}
			// Those waiting for it go on at the next frame.
			if (coroutine.m_waiters != null)
			{
				foreach (Coroutine waiter in coroutine.m_waiters)
				{
					if (!waiter.m_done && waiter.m_wait == Coroutine.Wait.Routine)
					{
						waiter.m_wait = Coroutine.Wait.NextFrame;
						waiter.m_resumeFrame = Engine.s_frameCount + 1;
					}
				}
				coroutine.m_waiters = null;
			}
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			if (owner.m_coroutineCount == 0)
			{
				return;
			}
			foreach (Coroutine coroutine in s_running.ToArray())
			{
				if (coroutine.m_owner == owner)
				{
					Stop(coroutine);
				}
			}
		}

		// Stops the routines whose objects are no longer active (called when an object is deactivated).
		internal static void StopInactive()
		{
			if (s_running.Count == 0)
			{
				return;
			}
			foreach (Coroutine coroutine in s_running.ToArray())
			{
				if (!coroutine.m_done && !OwnerActive(coroutine))
				{
					Stop(coroutine);
				}
			}
		}

		private static bool OwnerActive(Coroutine coroutine)
		{
			MonoBehaviour owner = coroutine.m_owner;
			return !owner.m_destroyed && owner.m_gameObject.activeInHierarchy;
		}

		// The frame's coroutine step (after Update) or its end-of-frame step.
		internal static void Run(bool endOfFrame)
		{
			int count = s_running.Count;
			for (int i = 0; i < count && i < s_running.Count; i++)
			{
				Coroutine coroutine = s_running[i];
				if (coroutine.m_done)
				{
					continue;
				}
				if (!OwnerActive(coroutine))
				{
					Stop(coroutine);
					continue;
				}
				bool resume;
				switch (coroutine.m_wait)
				{
					case Coroutine.Wait.NextFrame:
						resume = !endOfFrame && Engine.s_frameCount >= coroutine.m_resumeFrame;
						break;
					case Coroutine.Wait.Seconds:
						resume = !endOfFrame && Time.s_now >= coroutine.m_resumeTime - 1e-6;
						break;
					case Coroutine.Wait.Operation:
						resume = !endOfFrame && coroutine.m_operation.m_isDone;
						break;
					case Coroutine.Wait.EndOfFrame:
						resume = endOfFrame;
						break;
					default:
						resume = false;
						break;
				}
				if (resume)
				{
					Advance(coroutine);
				}
			}
			s_running.RemoveAll(c => c.m_done);
		}

		// Runs the routine up to its next yield and records what it waits for.
		private static void Advance(Coroutine coroutine)
		{
			while (true)
			{
				coroutine.m_wait = Coroutine.Wait.None;
				coroutine.m_child = null;
				bool more;
				try
				{
					more = coroutine.m_routine.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					more = false;
				}
				if (coroutine.m_done)
				{
					return;
				}
				if (!more)
				{
					Finish(coroutine);
					return;
				}

				object yielded = coroutine.m_routine.Current;
				if (yielded is WaitForSeconds seconds)
				{
					coroutine.m_wait = Coroutine.Wait.Seconds;
					coroutine.m_resumeTime = Time.s_now + seconds.m_seconds;
					return;
				}
				if (yielded is WaitForEndOfFrame)
				{
					coroutine.m_wait = Coroutine.Wait.EndOfFrame;
					return;
				}
				if (yielded is Coroutine other)
				{
					if (other.m_done)
					{
						continue;
					}
					coroutine.m_wait = Coroutine.Wait.Routine;
					(other.m_waiters ??= new List<Coroutine>()).Add(coroutine);
					return;
				}
				if (yielded is AsyncOperation operation)
				{
					if (operation.m_isDone)
					{
						continue;
					}
					coroutine.m_wait = Coroutine.Wait.Operation;
					coroutine.m_operation = operation;
					return;
				}
				if (yielded is IEnumerator nested)
				{
					Coroutine child = new Coroutine(coroutine.m_owner, nested);
					coroutine.m_owner.m_coroutineCount++;
					coroutine.m_wait = Coroutine.Wait.Routine;
					coroutine.m_child = child;
					child.m_waiters = new List<Coroutine> { coroutine };
					s_running.Add(child);
					Advance(child);
					return;
				}
				// null and anything else: the next frame.
				coroutine.m_wait = Coroutine.Wait.NextFrame;
				coroutine.m_resumeFrame = Engine.s_frameCount + 1;
				return;
			}
		}

		private static void Finish(Coroutine coroutine)
		{
			coroutine.m_done = true;
			coroutine.m_owner.m_coroutineCount--;
			List<Coroutine> waiters = coroutine.m_waiters;
			coroutine.m_waiters = null;
			if (waiters == null)
			{
				return;
			}
			foreach (Coroutine waiter in waiters)
			{
				if (!waiter.m_done && waiter.m_wait == Coroutine.Wait.Routine)
				{
					Advance(waiter);
				}
			}
		}
	}
}
