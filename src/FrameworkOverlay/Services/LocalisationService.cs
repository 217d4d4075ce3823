/*
 * Serves texts by ID for the current language, loading each category's JSON from Resources on
 * first use and caching it in m_texts until the language changes. The language starts as English
 * and OnCompleteInitialisation replaces it with a choice saved in PlayerPrefs when that language
 * has a Framework file. SetLanguage clears the cache, saves the choice and raises
 * OnLanguageChanged. A missing text resolves to its own ID.
 */
using System;
using System.Collections.Generic;
using CoreFramework;
using CoreFramework.Json;
using UnityEngine;

namespace FrameworkOverlay
{
	/// <summary>
	/// Texts of the player's language, from Resources/Localisation/[Language]/[Category].json (one object of ID to text per file)
	/// </summary>
	public sealed class LocalisationService : Service
	{
		public static readonly SystemLanguage k_defaultLanguage = SystemLanguage.English;

		private const string k_keyLanguage = "Language";
		private const string k_pathFormat = "Localisation/{0}/{1}";
		private const string k_categoryFramework = "Framework";
		private const string k_categoryGame = "Game";
		public const string k_categoryGames = "Games";

		/// <summary>
		/// Search order for GetText(textID): the first category that holds the ID wins, so an ID
		/// present in both Framework and Game returns the Framework text.
		/// </summary>
		private readonly string[] k_categories = { k_categoryFramework, k_categoryGame, k_categoryGames };

		/// <summary>
		/// Category name to its parsed ID-to-text map; a category with no file is cached as an
		/// empty map, so it is not loaded again.
		/// </summary>
		private Dictionary<string, Dictionary<string, object>> m_texts = new Dictionary<string, Dictionary<string, object>>();

		public SystemLanguage m_language
		{
			get;
			private set;
		}

		public event Action OnLanguageChanged;

		public override void OnCompleteInitialisation()
		{
			m_language = k_defaultLanguage;

			SystemLanguage savedLanguage;
			// A missing or unparsable saved value, or a language with no Framework file, keeps
			// English.
			if (Enum.TryParse(PlayerPrefs.GetString(k_keyLanguage, string.Empty), out savedLanguage) && HasLocalLanguage(savedLanguage))
			{
				m_language = savedLanguage;
			}
		}

		public string GetText(string textID)
		{
			foreach (string category in k_categories)
			{
				if (HasText(category, textID))
				{
					return GetText(category, textID);
				}
			}

			return textID;
		}

		public string GetText(string category, string textID)
		{
			return GetCategory(category).GetValueOrDefault(textID, textID).AsString();
		}

		public string GetFrameworkText(string textID)
		{
			return GetText(k_categoryFramework, textID);
		}

		public string GetGameText(string textID)
		{
			return GetText(k_categoryGame, textID);
		}

		public bool HasText(string category, string textID)
		{
			return GetCategory(category).ContainsKey(textID);
		}

		public bool HasLocalLanguage(SystemLanguage language)
		{
			// A language counts as available when its Framework file exists; its Game and Games
			// files may be absent.
			return Resources.Load<TextAsset>(string.Format(k_pathFormat, language, k_categoryFramework)) != null;
		}

		public void SetLanguage(SystemLanguage language, Action<bool> callback)
		{
			if (!HasLocalLanguage(language))
			{
				callback.SafeInvoke(false);
				return;
			}

			m_language = language;
			// Emptying the cache makes GetCategory reload each category in the new language on its
			// next use.
			m_texts.Clear();
			PlayerPrefs.SetString(k_keyLanguage, language.ToString());
			PlayerPrefs.Save();

			callback.SafeInvoke(true);
			// Raised after the callback, with the new language already in effect for every lookup.
			OnLanguageChanged.SafeInvoke();
		}

		private Dictionary<string, object> GetCategory(string category)
		{
			Dictionary<string, object> texts;
			if (!m_texts.TryGetValue(category, out texts))
			{
				texts = new Dictionary<string, object>();
				TextAsset textAsset = Resources.Load<TextAsset>(string.Format(k_pathFormat, m_language, category));
				if (textAsset != null)
				{
					texts = JsonWrapper.ParseJsonFromTextAsset(textAsset).AsDictionary();
				}
				m_texts.Add(category, texts);
			}

			return texts;
		}
	}
}
