/*
 * Reads the Version entry of the title data through ServerDataService and reports the result to a
 * callback. CheckVersion compares the app's current version with the published minimum and latest
 * versions. CheckLegalVersion returns the published version of the terms.
 */
using System;
using System.Collections.Generic;

using CoreFramework.Json;
using FrameworkOverlay;

namespace CoreFramework
{
	/// <summary>
	/// Checks the app's version against the versions published in the title data, and the version of the terms the
	/// player must agree to
	/// </summary>
	public sealed class VersionControlService : Service
	{
		private const string k_keyVersion = "Version";
		private const string k_keyLatest = "Latest";
		private const string k_keyMinimum = "Minimum";
		private const string k_keyLegal = "Legal";

		public string m_storeURL = string.Empty;

		private ServerDataService m_serverDataService;

		public override void OnCompleteInitialisation()
		{
			m_storeURL = GameSettings.Instance().GetStoreURL();
			m_serverDataService = GlobalDirector.Service<ServerDataService>();
		}

		public void CheckVersion(Action<VersionCheckResult> callback)
		{
			m_serverDataService.RetrieveTitleData(k_keyVersion, (Dictionary<string, object> versionData) =>
			{
				// Minimum is tested before latest, so with minimum 1.3 and latest 1.5 a 1.2 build
				// gets UpdateNeeded, 1.4 gets UpdateSuggested and 1.5 gets NoUpdateAvailable.
				// Version compares its parts numerically, so 1.10 is above 1.9.
				if (!versionData.ContainsKey(k_keyLatest) || !versionData.ContainsKey(k_keyMinimum))
				{
					callback.SafeInvoke(VersionCheckResult.NoVersionFound);
				}
				else if (GameSettings.Instance().GetCurrentVersion() < new Version(versionData.GetValue(k_keyMinimum).AsString()))
				{
					callback.SafeInvoke(VersionCheckResult.UpdateNeeded);
				}
				else if (GameSettings.Instance().GetCurrentVersion() < new Version(versionData.GetValue(k_keyLatest).AsString()))
				{
					callback.SafeInvoke(VersionCheckResult.UpdateSuggested);
				}
				else
				{
					callback.SafeInvoke(VersionCheckResult.NoUpdateAvailable);
				}
			},
			() =>
			{
				callback.SafeInvoke(VersionCheckResult.NoVersionFound);
			});
		}

		public void CheckLegalVersion(Action<int> callback)
		{
			m_serverDataService.RetrieveTitleData(k_keyVersion, (Dictionary<string, object> versionData) =>
			{
				// A missing Legal key and a failed request both give 0.
				callback.SafeInvoke(versionData.GetValueOrDefault(k_keyLegal, 0).AsInt());
			},
			() =>
			{
				callback.SafeInvoke(0);
			});
		}
	}
}
