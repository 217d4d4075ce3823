// Stand-in for Unity's UnityEngine.Events.UnityEvent (engine not available here): runtime listeners only.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public class UnityEvent
	{
		private readonly List<UnityAction> m_listeners = new List<UnityAction>();

		public void AddListener(UnityAction call)
		{
			m_listeners.Add(call);
		}
	}
}
