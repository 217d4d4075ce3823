/*
 * Keeps the player's progress per theme, plus a flag for the drag tutorial. Each theme's record is
 * created the first time any method asks for it. Every change goes through a theme record and then
 * asks the base service to save, and completing a sticker also logs an achievement event.
 * SerializeInternal writes the themes as a list plus the flag. DeserializeInternal rebuilds the
 * map from that list, keyed by each theme's own id, and ClearInternal empties both.
 */
using System.Collections.Generic;
using CoreFramework;
using CoreFramework.Json;
using FrameworkOverlay;

namespace TelmeLor
{
	/// <summary>
	/// TelmeLor's progression: per theme, its unlocked and completed puzzles (stickers) and best times; the drag tutorial
	/// </summary>
	public sealed class GameProgressService : PlayerProgressionService
	{
		private const string k_keyThemes = "Themes";
		private const string k_keyDragTutorial = "DragTutoDone";
		/// <summary>
		/// Sent to the achievement service on every SetStickerComplete call, including a repeat
		/// call for a sticker already complete.
		/// </summary>
		private const string k_eventPuzzleComplete = "PuzzleComplete";

		private Dictionary<string, ThemeProgressData> m_themes = new Dictionary<string, ThemeProgressData>();

		public bool DragTutorialDone { get; private set; }

		public void SetDragTutorialCompleted()
		{
			DragTutorialDone = true;
			RequestSave();
		}

		public bool IsThemeUnlocked(string themeName)
		{
			return Theme(themeName).m_themeUnlocked;
		}

		public bool PuzzleUnlocked(string themeName, int puzzleIndex)
		{
			return Theme(themeName).PuzzleUnlocked(puzzleIndex);
		}

		public void UnlockPuzzle(string themeName, int puzzleIndex)
		{
			Theme(themeName).UnlockPuzzle(puzzleIndex);
			RequestSave();
		}

		public bool IsStickerComplete(string themeName, int stickerIndex)
		{
			return Theme(themeName).IsStickerComplete(stickerIndex);
		}

		public void SetStickerComplete(string themeName, int stickerIndex)
		{
			Theme(themeName).SetStickerComplete(stickerIndex);
			m_achievementService.LogEvent(k_eventPuzzleComplete);
			RequestSave();
		}

		public bool HasNewBestTime(string themeName, int puzzleIndex, int time)
		{
			int bestTime = Theme(themeName).GetPuzzleCompleteTime(puzzleIndex);
			// A negative stored time means no time is recorded yet, so any time wins; otherwise
			// only a strictly lower time does. Example: with a best of 90, a time of 85 gives true
			// and a time of 90 gives false.
			return bestTime < 0 || time < bestTime;
		}

		public void SetPuzzleCompleteTime(string themeName, int puzzleIndex, int time)
		{
			Theme(themeName).SetPuzzleCompleteTime(puzzleIndex, time);
			RequestSave();
		}

		public int CountPuzzleComplete()
		{
			int count = 0;
			foreach (ThemeProgressData theme in m_themes.Values)
			{
				count += theme.NumStickerComplete();
			}
			return count;
		}

		public int CountPuzzlesCompleteWithTheme(string themeName)
		{
			return Theme(themeName).NumStickerComplete();
		}

		/// <summary>
		/// Even read-only queries such as IsThemeUnlocked add an empty record for an unknown name,
		/// and that record is then saved with the rest.
		/// </summary>
		private ThemeProgressData Theme(string themeName)
		{
			if (!m_themes.ContainsKey(themeName))
			{
				m_themes.Add(themeName, new ThemeProgressData(themeName));
			}
			return m_themes[themeName];
		}

		protected override Dictionary<string, object> SerializeInternal()
		{
			return new JsonDictionary
			{
				{ k_keyThemes, new List<ThemeProgressData>(m_themes.Values).SerializeListOfSerializables() },
				{ k_keyDragTutorial, DragTutorialDone }
			};
		}

		protected override void DeserializeInternal(Dictionary<string, object> jsonData)
		{
			DragTutorialDone = jsonData.GetValueOrDefault(k_keyDragTutorial, false).AsBool();
			foreach (object themeData in jsonData.GetValueOrDefault(k_keyThemes, null).AsList<object>())
			{
				ThemeProgressData theme = new ThemeProgressData(null);
				theme.Deserialize(themeData);
				// A later entry with the same id replaces an earlier one, and records already in
				// the map under other ids stay.
				m_themes[theme.m_id] = theme;
			}
		}

		protected override void ClearInternal()
		{
			m_themes.Clear();
			DragTutorialDone = false;
		}
	}
}
