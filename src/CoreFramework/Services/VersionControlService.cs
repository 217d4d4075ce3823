using System;

using FrameworkOverlay;

namespace CoreFramework
{
	/// <summary>
	/// Checks the app's version and the version of the terms the player must agree to
	/// </summary>
	public sealed class VersionControlService : Service
	{
		/// <summary> Version of the current terms of service and privacy notice </summary>
		private const int k_legalVersion = 1;

		public string m_storeURL = string.Empty;

		public override void OnCompleteInitialisation()
		{
			m_storeURL = GameSettings.Instance().GetStoreURL();
		}

		/// <summary>
		/// No published version is kept in the game's manifest data, so there is none to compare with
		/// </summary>
		public void CheckVersion(Action<VersionCheckResult> callback)
		{
			callback.SafeInvoke(VersionCheckResult.NoVersionFound);
		}

		public void CheckLegalVersion(Action<int> callback)
		{
			callback.SafeInvoke(k_legalVersion);
		}
	}
}
