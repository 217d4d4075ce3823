/*
 * Keeps the current state and the callbacks for each state, and moves between states only through
 * transitions that the data object T defines for an action. Start enters a state directly.
 * ExecuteAction runs the old state's end, switches, then runs the new state's start. Update runs
 * the current state's update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CoreFramework
{
	/// <summary>
	/// A state machine running the transitions of T, with start/update/end bindings per state
	/// </summary>
	public sealed class FSM<T> where T : FSMData, new()
	{
		private sealed class StateBinding
		{
			public Action m_onStart;
			public Action m_onUpdate;
			public Action m_onEnd;
		}

		private readonly T m_data = new T();
		private readonly Dictionary<int, StateBinding> m_bindings = new Dictionary<int, StateBinding>();
		private Enum m_currentState;

		public void AddStateBinding(Enum state, Action onStart = null, Action onUpdate = null, Action onEnd = null)
		{
			// States are keyed by their number, so adding a binding again for the same state
			// replaces it.
			m_bindings[Convert.ToInt32(state)] = new StateBinding()
			{
				m_onStart = onStart,
				m_onUpdate = onUpdate,
				m_onEnd = onEnd
			};
		}

		public void Start(Enum state)
		{
			m_currentState = state;
			GetBinding(state)?.m_onStart.SafeInvoke();
		}

		public void ExecuteAction(Enum action)
		{
			Enum nextState = null;
			// Before Start, or when T has no transition for the action from this state, a warning
			// is logged and the state is kept.
			if (m_currentState == null || !m_data.TryGetTransition(action, Convert.ToInt32(m_currentState), out nextState))
			{
				Debug.LogWarning(string.Format("{0}: no transition for {1} from state {2}", typeof(T).Name, action, m_currentState));
				return;
			}

			GetBinding(m_currentState)?.m_onEnd.SafeInvoke();
			m_currentState = nextState;
			GetBinding(nextState)?.m_onStart.SafeInvoke();
		}

		public void Update()
		{
			if (m_currentState != null)
			{
				GetBinding(m_currentState)?.m_onUpdate.SafeInvoke();
			}
		}

		public int GetCurrentState()
		{
			// Gives -1 before Start has been called.
			return m_currentState == null ? -1 : Convert.ToInt32(m_currentState);
		}

		private StateBinding GetBinding(Enum state)
		{
			StateBinding binding;
			m_bindings.TryGetValue(Convert.ToInt32(state), out binding);
			return binding;
		}
	}
}
