using System.Collections.Generic;
using CoreFramework.Json;
using UnityEngine;

namespace CoreFramework
{
	/// <summary>
	/// Tells whether a text the player wrote (a display name) is free of the words listed in Resources/Profanities
	/// </summary>
	public sealed class ProfanityCheckerService : Service
	{
		private const string k_wordsPath = "Profanities";

		private List<string> m_words;

		public override void OnCompleteInitialisation()
		{
			m_words = JsonWrapper.ParseJsonFromTextAsset(Resources.Load<TextAsset>(k_wordsPath)).AsList<string>();
		}

		public bool IsDecent(string text)
		{
			string lowerText = text.ToLowerInvariant();
			return !m_words.Exists(word => lowerText.Contains(word));
		}
	}
}
