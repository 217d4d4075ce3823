/*
 * Holds one theme's progress: whether the theme is unlocked, which sticker and puzzle indices are
 * done or unlocked, and a completion time per puzzle. The index sets live in CompactListInt
 * collections whose setters skip duplicates. The times sit in a plain list addressed by puzzle
 * index. Serialize and Deserialize map these fields to a JSON dictionary under the k_key
 * constants.
 */
using System.Collections.Generic;
using CoreFramework;
using CoreFramework.Json;

namespace TelmeLor
{
	public sealed class ThemeProgressData : ISerializable
	{
		/// <summary>
		/// These key strings must stay the same for saved data to be read back by Deserialize.
		/// </summary>
		private const string k_keyThemeName = "ThemeName";
		private const string k_keyThemeUnlocked = "ThemeUnlocked";
		private const string k_keyStickersComplete = "StickersComplete";
		private const string k_keyPuzzlesUnlocked = "PuzzleUnlocked";
		private const string k_keyPuzzleCompleteTime = "PuzzleTimes";

		public string m_id { get; private set; }
		public bool m_themeUnlocked { get; private set; }
		
		private CompactListInt m_stickersComplete = new CompactListInt();
		private CompactListInt m_puzzleUnlocked = new CompactListInt();
		private List<int> m_puzzleCompleteTime = new List<int>();

		public ThemeProgressData(string id)
		{
			m_id = id;
			m_themeUnlocked = false;

			// All 32 slots start at -1. A puzzle index outside 0–31 makes the list indexer throw,
			// unless Deserialize has supplied a list of another length.
			for (int i = 0; i < 32; i++)
			{
				m_puzzleCompleteTime.Add(-1);
			}
		}

		public bool IsStickerComplete(int stickerIndex)
		{
			return m_stickersComplete.Contains(stickerIndex);
		}
		
		public int NumStickerComplete()
		{
			return m_stickersComplete.Count;
		}

		public void SetStickerComplete(int stickerIndex)
		{
			// Checking first keeps each index in the set only once.
			if (!IsStickerComplete(stickerIndex))
			{
				m_stickersComplete.Add(stickerIndex);
			}
		}

		public void SetPuzzleCompleteTime(int puzzleIndex, int puzzleCompleteTime)
		{
			m_puzzleCompleteTime[puzzleIndex] = puzzleCompleteTime;
		}

		public int GetPuzzleCompleteTime(int puzzleIndex)
		{
			return m_puzzleCompleteTime[puzzleIndex];
		}

		public bool PuzzleUnlocked(int puzzleIndex)
		{
			return m_puzzleUnlocked.Contains(puzzleIndex);
		}

		public void UnlockPuzzle(int puzzleIndex)
		{
			if (!PuzzleUnlocked(puzzleIndex))
			{
				m_puzzleUnlocked.Add(puzzleIndex);
			}
		}

		public void UnlockTheme()
		{
			m_themeUnlocked = true;
		}

		public object Serialize()
		{
			JsonDictionary json = new JsonDictionary
			{
				{ k_keyThemeName, m_id },
				{ k_keyThemeUnlocked, m_themeUnlocked },
				{ k_keyStickersComplete, m_stickersComplete.Serialize() },
				{ k_keyPuzzleCompleteTime, JsonWrapper.SerializeListOfTypes(m_puzzleCompleteTime) },
				{ k_keyPuzzlesUnlocked, m_puzzleUnlocked.Serialize() }
			};

			return json;
		}

		public void Deserialize(object data)
		{
			Dictionary<string, object> dictionary = JsonWrapper.AsDictionary(data, true);
			// Each field is read only when its key is present, so a missing key keeps the
			// constructor's default.
			if (JsonWrapper.GetValue(dictionary, k_keyThemeName) != null) { m_id = JsonWrapper.AsString(JsonWrapper.GetValue(dictionary, k_keyThemeName)); }
			if (JsonWrapper.GetValue(dictionary, k_keyThemeUnlocked) != null) { m_themeUnlocked = JsonWrapper.AsBool(JsonWrapper.GetValue(dictionary, k_keyThemeUnlocked)); }
			// Replaces the list outright, so its length and contents follow the saved data rather
			// than the 32 defaults.
			if (JsonWrapper.GetValue(dictionary, k_keyPuzzleCompleteTime) != null) { m_puzzleCompleteTime = JsonWrapper.AsList<int>(JsonWrapper.GetValue(dictionary, k_keyPuzzleCompleteTime)); }
			// The sticker and puzzle sets are loaded into the existing collections rather than
			// replaced.
			if (JsonWrapper.GetValue(dictionary, k_keyStickersComplete) != null) { m_stickersComplete.Deserialize(JsonWrapper.GetValueOrDefault(dictionary, k_keyStickersComplete, null)); }
			if (JsonWrapper.GetValue(dictionary, k_keyPuzzlesUnlocked) != null) { m_puzzleUnlocked.Deserialize(JsonWrapper.GetValueOrDefault(dictionary, k_keyPuzzlesUnlocked, null)); }
		}
	}
}
