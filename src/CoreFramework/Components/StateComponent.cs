using UnityEngine;

namespace CoreFramework
{
	/// <summary>
	/// Shows one of its states: each state is the child object of that name, active while it is the current state
	/// </summary>
	public class StateComponent : MonoBehaviour
	{
		private string m_state;

		public void SetState(string state)
		{
			if (m_state != null)
			{
				transform.Find(m_state).gameObject.SetActive(false);
			}

			m_state = state;
			transform.Find(state).gameObject.SetActive(true);
		}
	}
}
