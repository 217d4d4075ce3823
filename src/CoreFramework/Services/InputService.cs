using System;
using System.Collections.Generic;

namespace CoreFramework
{
	/// <summary>
	/// The device's back button (Escape on a keyboard): only the most recently added listener hears it
	/// </summary>
	public sealed class InputService : Service
	{
		private readonly List<Action> m_backButtonListeners = new List<Action>();

		public void AddBackButtonListener(Action listener)
		{
			m_backButtonListeners.Add(listener);
		}

		public void RemoveBackButtonListener(Action listener)
		{
			int index = m_backButtonListeners.LastIndexOf(listener);
			if (index >= 0)
			{
				m_backButtonListeners.RemoveAt(index);
			}
		}

		/// <summary>The player pressed the back button (no keyboard here: the host's touch calls this)</summary>
		public void OnBackPressed()
		{
			if (m_backButtonListeners.Count > 0)
			{
				m_backButtonListeners[m_backButtonListeners.Count - 1].SafeInvoke();
			}
		}
	}
}
