using CoreFramework;
using UnityEngine;

namespace FrameworkOverlay
{
	/// <summary>
	/// Remembers, in PlayerPrefs, the events the player has already met
	/// </summary>
	public sealed class FirstEncounterService : Service
	{
		private const string k_keyFormat = "FirstEncounter_{0}";

		public bool IsEncountered(string eventID)
		{
			return PlayerPrefs.HasKey(string.Format(k_keyFormat, eventID));
		}

		public void SetEncountered(string eventID)
		{
			PlayerPrefs.SetInt(string.Format(k_keyFormat, eventID), 1);
			PlayerPrefs.Save();
		}
	}
}
