/*
 * Plays sound effects and music through two AudioSources on one persistent "Audio" object, which
 * OnCompleteInitialisation creates and which must exist before any play call. Clips load from
 * Resources/Audio/ by ID on each call, and the mute flags are read from PlayerPrefs each time,
 * stored as 1 or 0.
 */
using CoreFramework;
using UnityEngine;

namespace FrameworkOverlay
{
	/// <summary>
	/// Sound effects and music, played through AudioSources with the clips of their IDs, with the player's mute choices kept in PlayerPrefs
	/// </summary>
	public sealed class AudioService : Service
	{
		private const string k_keySFXMuted = "SFXMuted";
		private const string k_keyMusicMuted = "MusicMuted";
		private const string k_audioRootName = "Audio";
		private const string k_clipFolder = "Audio/";

		private AudioSource m_sfxSource;
		private AudioSource m_musicSource;

		public bool SFXMuted
		{
			get { return PlayerPrefs.GetInt(k_keySFXMuted, 0) == 1; }
		}

		public bool MusicMuted
		{
			get { return PlayerPrefs.GetInt(k_keyMusicMuted, 0) == 1; }
		}

		public override void OnCompleteInitialisation()
		{
			GameObject audioRoot = new GameObject(k_audioRootName);
			// Keeps both sources across scene loads.
			UnityEngine.Object.DontDestroyOnLoad(audioRoot);
			m_sfxSource = audioRoot.AddComponent<AudioSource>();
			m_musicSource = audioRoot.AddComponent<AudioSource>();
		}

		public void PlaySFX(string sfxID)
		{
			if (!SFXMuted)
			{
				// PlayOneShot lets effects overlap on the one source; a call made while muted is
				// dropped, not replayed later.
				m_sfxSource.PlayOneShot(Resources.Load<AudioClip>(k_clipFolder + sfxID));
			}
		}

		public void PlayMusic(string musicID, bool loop)
		{
			// The clip and loop flag are set even while music is muted, so SetMusicMuted(false)
			// later plays the last requested track.
			m_musicSource.clip = Resources.Load<AudioClip>(k_clipFolder + musicID);
			m_musicSource.loop = loop;
			if (!MusicMuted)
			{
				m_musicSource.Play();
			}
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
			if (muted)
			{
				m_musicSource.Stop();
			}
			else
			{
				m_musicSource.Play();
			}
		}
	}
}
