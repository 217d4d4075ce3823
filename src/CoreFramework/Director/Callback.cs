using System;

namespace CoreFramework
{
	/// <summary>
	/// A one-off event: callbacks registered before it triggers run when it does, later ones run at once
	/// </summary>
	public sealed class Callback
	{
		private bool m_triggered;
		private Action m_callbacks;

		public void CallWhenTriggered(Action callback)
		{
			if (m_triggered)
			{
				callback.SafeInvoke();
			}
			else
			{
				m_callbacks += callback;
			}
		}

		public void SafeInvoke()
		{
			m_triggered = true;
			Action callbacks = m_callbacks;
			m_callbacks = null;
			callbacks.SafeInvoke();
		}
	}
}
