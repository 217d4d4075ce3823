using System;
using System.Collections.Generic;

namespace CoreFramework
{
	/// <summary>
	/// The transitions of a state machine: (action, from state) leads to a state
	/// </summary>
	public abstract class FSMData
	{
		private readonly Dictionary<(int, int), Enum> m_transitions = new Dictionary<(int, int), Enum>();

		protected void AddTransitionInfo<TAction, TState>(TAction action, TState fromState, TState toState) where TAction : struct where TState : struct
		{
			m_transitions[(Convert.ToInt32(action), Convert.ToInt32(fromState))] = (Enum)(object)toState;
		}

		internal bool TryGetTransition(Enum action, int fromState, out Enum toState)
		{
			return m_transitions.TryGetValue((Convert.ToInt32(action), fromState), out toState);
		}
	}
}
