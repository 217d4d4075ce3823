// The Google Play sign-in of this service is a sign-in service stand-in (no Google Play Games SDK here): it always
// answers "not signed in".
using System;
using CoreFramework;
using UnityEngine;

namespace FrameworkOverlay
{
	/// <summary>
	/// The player's Google Play Games account
	/// </summary>
	public sealed class GooglePlayService : Service
	{
		private bool m_authenticated = false;

		public bool IsAuthenticated()
		{
			return m_authenticated;
		}

		public void Login(Action<bool> callback)
		{
			// Sign-in stand-in: the sign-in is not available on this device
			Debug.Log("Google Play: not signed in");
			callback.SafeInvoke(m_authenticated);
		}

		public void Logout()
		{
			m_authenticated = false;
		}
	}
}
