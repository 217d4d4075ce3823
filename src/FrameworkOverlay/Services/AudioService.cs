// There is no audio device here: this service plays nothing. It keeps the player's mute choices and the sounds asked for.
using CoreFramework;
using UnityEngine;

namespace FrameworkOverlay
{
	/// <summary>
	/// Sound effects and music, with the player's mute choices kept in PlayerPrefs
	/// </summary>
	public sealed class AudioService : Service
	{
		private const string k_keySFXMuted = "SFXMuted";
		private const string k_keyMusicMuted = "MusicMuted";

		public string m_lastSFX
		{
			get;
			private set;
		}

		public string m_lastMusic
		{
			get;
			private set;
		}

		public bool SFXMuted
		{
			get { return PlayerPrefs.GetInt(k_keySFXMuted, 0) == 1; }
		}

		public bool MusicMuted
		{
			get { return PlayerPrefs.GetInt(k_keyMusicMuted, 0) == 1; }
		}

		public void PlaySFX(string sfxID)
		{
			m_lastSFX = sfxID;
		}

		public void PlayMusic(string musicID, bool loop)
		{
			m_lastMusic = musicID;
		}

		public void SetSFXMuted(bool muted)
		{
			PlayerPrefs.SetInt(k_keySFXMuted, muted ? 1 : 0);
			PlayerPrefs.Save();
		}

		public void SetMusicMuted(bool muted)
		{
			PlayerPrefs.SetInt(k_keyMusicMuted, muted ? 1 : 0);
			PlayerPrefs.Save();
		}
	}
}
