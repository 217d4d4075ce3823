// Stand-in for Unity's UnityEngine.MonoBehaviour (engine not available here): messages and coroutines run by the stand-in's frame loop.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal BehaviourType m_type;
		internal bool m_awoken;
		internal bool m_started;
		internal System.Action m_update;
		internal System.Action m_lateUpdate;
		internal System.Action m_onGUI;
		internal int m_coroutineCount;

		// As Unity: runs the routine now up to its first yield; null (and an error) when the object is inactive.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null)
			{
				throw new System.NullReferenceException("routine is null");
			}
			if (m_destroyed || !m_gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			return Coroutines.Start(this, routine);
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (!(routine is null) && routine.m_owner == this)
			{
				Coroutines.Stop(routine);
			}
		}
	}
}
