using System;

namespace CoreFramework
{
	/// <summary>
	/// The current time (the device's UTC time); online once listening
	/// </summary>
	public sealed class ServerTimeService : Service
	{
		public event Action<bool> OnConnectionChanged;

		private bool m_listening;

		public void StartListening()
		{
			if (!m_listening)
			{
				m_listening = true;
				OnConnectionChanged.SafeInvoke(true);
			}
		}

		public DateTime GetCurrentTime()
		{
			return DateTime.UtcNow;
		}
	}
}
