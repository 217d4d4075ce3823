/*
 * Checks the Theme scene: the puzzle list, unlocking, sticker placement, sharing and the rating
 * prompt. Each test starts at the main menu in a fresh folder, marks puzzles complete through
 * GameProgressService with Complete, and moves between themes with Enter, which always goes back
 * through the main menu. Completion indices are zero-based while puzzle IDs count from 1, so index
 * 0 is LinkPix_hall_1. Sticker placement is read back from the theme's scratch file in the cache
 * folder. Progress writes puzzle progress by building the puzzle scene's own progress type through
 * reflection.
 */
using System;
using System.IO;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

namespace TelmeLor.Tests
{
	public class ThemeTests
	{
		[Fact]
		public void PuzzleListShowsEachPuzzleWithItsTimeStateAndLock()
		{
			using (GameRun run = MainMenu(out string folder))
			{
				// Indices 1 and 2 complete hall_2 and hall_3.
				Complete(run, "hall", 1, 2);
				// 3725 seconds is 1 hour, 2 minutes and 5 seconds, which the list shows as
				// 1:02:05.
				Progress(run, "LinkPix_hall_2").Save(null, 3725.0f);
				string screen = Enter(run, "hall");
				Assert.Contains("LinkPix_hall_1/m_name: Puzzle 1", screen);
				Assert.Contains("LinkPix_hall_1/m_size: 5 x 5", screen);
				Assert.Contains("LinkPix_hall_1/m_time: Time 00:00", screen);
				Assert.Contains("LinkPix_hall_2/m_time: Time 1:02:05", screen);
				Assert.Contains("LinkPix_hall_1/m_playButton", screen);
				// A completed puzzle shows a replay button instead of a play button, and no puzzle
				// image.
				Assert.DoesNotContain("LinkPix_hall_3/m_playButton", screen);
				Assert.Contains("LinkPix_hall_3/m_replayButton", screen);
				Assert.DoesNotContain("LinkPix_hall_3/m_puzzleImage", screen);

				screen = Enter(run, "kitchen");
				Assert.Contains("LinkPix_kitchen_1/m_playButton", screen);
				Assert.DoesNotContain("LinkPix_kitchen_2/m_playButton", screen);
				Assert.DoesNotContain("LinkPix_kitchen_2/m_replayButton", screen);
				// The second kitchen puzzle starts locked and offers only an unlock button.
				Assert.Contains("LinkPix_kitchen_2/m_unlockButton", screen);
			}
		}

		[Fact]
		public void LockedPuzzleIsBoughtWithCreditsForGood()
		{
			using (GameRun run = MainMenu(out string folder))
			{
				Complete(run, "hall", 0, 1);
				// 7 credits against a 5-credit cost leave 2 after the unlock.
				run.Service("CoreFramework.BankService").Deposit("credits", 7);
				Enter(run, "hall");
				Enter(run, "kitchen");
				Assert.True(run.Press("PuzzleButtonView@LinkPix_kitchen_2.OnTapped"));
				// The popup names both the cost and the current balance.
				Assert.Contains("m_unlockTextBody: Unlock this puzzle for 5 credits? You have 7 credits.", run.Execute("show"));
				Assert.True(run.Press("UnlockPuzzlePopupView.OnBuyTapped"));
				Assert.True(run.WaitUntil(() => run.Execute("show").Contains("m_bodyText: Unlock this puzzle for 5 credits?")));
				Assert.True(run.Press("PopupYesNoView.OnConfirmPressed"));
				Assert.True(run.WaitUntil(() => run.Execute("show").Contains("LinkPix_kitchen_2/m_playButton")));
				Assert.Equal(2, (int)run.Service("CoreFramework.BankService").GetBalance("credits"));

				// Entering the kitchen again still shows the play button, so the unlock is kept.
				Assert.Contains("LinkPix_kitchen_2/m_playButton", Enter(run, "kitchen"));
			}
		}

		[Fact]
		public void WithoutCreditsTheStoreIsOfferedAndOnlyAFinishedAdUnlocks()
		{
			using (GameRun run = MainMenu(out string folder))
			{
				Complete(run, "hall", 0, 1);
				Enter(run, "hall");
				Enter(run, "kitchen");
				Assert.True(run.Press("PuzzleButtonView@LinkPix_kitchen_2.OnTapped"));
				Assert.True(run.Press("UnlockPuzzlePopupView.OnBuyTapped"));
				// With no credits, buying offers more credits instead; cancelling that offer
				// leaves the unlock popup in place for the next press.
				Assert.True(run.WaitUntil(() => run.Execute("show").Contains("m_bodyText: You have 0 credits. Get more?")));
				Assert.True(run.Press("PopupYesNoView.OnCancelPressed"));

				Assert.True(run.Press("UnlockPuzzlePopupView.OnWatchVideoTapped"));
				run.Wait(1.0f);
				// Before the ad is marked ready, watching unlocks nothing.
				Assert.DoesNotContain("LinkPix_kitchen_2/m_playButton", run.Execute("show"));
				// Index 1 of the kitchen is kitchen_2.
				Assert.False((bool)run.Service("TelmeLor.GameProgressService").PuzzleUnlocked("kitchen", 1));

				run.SetStatic("UnityEngine.Advertisements.UnityAdsStandIn", "AdReady", true);
				Assert.True(run.Press("UnlockPuzzlePopupView.OnWatchVideoTapped"));
				Assert.True(run.WaitUntil(() => run.Execute("show").Contains("LinkPix_kitchen_2/m_playButton")));
				Assert.True((bool)run.Service("TelmeLor.GameProgressService").PuzzleUnlocked("kitchen", 1));
			}
		}

		[Fact]
		public void OpenPuzzleIsResetWhenCompleteAndPlayedInTheLinkPixScene()
		{
			using (GameRun run = MainMenu(out string folder))
			{
				// The hall_2 progress is saved as complete before the list is opened.
				Progress(run, "LinkPix_hall_2").SaveComplete();
				Enter(run, "hall");
				Assert.True(run.Press("PuzzleButtonView@LinkPix_hall_2.OnTapped"));
				Assert.True(run.WaitUntil(() => run.ActiveScene == "LinkPix"));
				// The selected index is zero-based, so 1 is hall_2.
				Assert.Equal(1, run.GetStatic("LinkPix.PuzzleLocalDirector", "s_selectedPuzzleIndex"));
				Assert.Equal("LinkPix_hall_2", ((dynamic)run.GetStatic("LinkPix.PuzzleLocalDirector", "s_puzzleData")).m_id);
				// Opening a completed puzzle rewrites its progress file with Complete set to
				// false.
				Assert.Contains("\"Complete\":false", File.ReadAllText(Path.Combine(folder, "cache", "puzzle_progress_LinkPix_hall_2.json")));
			}
		}

		[Fact]
		public void CompletedStickerIsPlacedSavedAndReturnedToItsButton()
		{
			using (GameRun run = MainMenu(out string folder))
			{
				Complete(run, "hall", 0);
				// The completed puzzle's sticker first sits on its puzzle button.
				Assert.Contains("LinkPix_hall_1/m_stickerHolderTransform/Sticker(Clone)", Enter(run, "hall"));
				Drag(run);
				Assert.Contains("m_stickerHolder/Sticker(Clone)", run.Execute("show"));
				// Placing the sticker saves it under Sticker_hall_1.
				Assert.Contains("Sticker_hall_1", File.ReadAllText(StickerFile(folder)));

				Assert.Contains("m_stickerHolder/Sticker(Clone)", Enter(run, "hall"));
				// Two pointer-ups on the placed sticker bring up the put-back question.
				Assert.True(run.Press("StickerView.OnPointerUp"));
				Assert.True(run.Press("StickerView.OnPointerUp"));
				Assert.True(run.WaitUntil(() => run.Execute("show").Contains("m_bodyText: Put this sticker back on its puzzle?")));
				Assert.True(run.Press("PopupYesNoView.OnConfirmPressed"));
				Assert.True(run.WaitUntil(() => run.Execute("show").Contains("LinkPix_hall_1/m_stickerHolderTransform/Sticker(Clone)")));
				// Putting the sticker back removes its entry from the file.
				Assert.DoesNotContain("Sticker_hall_1", File.ReadAllText(StickerFile(folder)));

				Complete(run, "hall", 1);
				Enter(run, "hall");
				// This drag takes the newly completed hall_2 sticker.
				Drag(run);
				Assert.Contains("Sticker_hall_2", File.ReadAllText(StickerFile(folder)));
			}
		}

		[Fact]
		public void DropSnapsOnlyNearItsPlaceAndTheStackingOrderIsKept()
		{
			using (GameRun run = MainMenu(out string folder))
			{
				Complete(run, "hall", 0);
				Enter(run, "hall");
				Drag(run);
				// The first sticker, dropped where it starts, is near enough to its place to snap.
				Assert.Single(Regex.Matches(run.Execute("show"), "StickerSnapEffect"));

				Complete(run, "hall", 1);
				Enter(run, "hall");
				Drag(run);
				// The hall_2 sticker, dropped the same way, does not snap.
				Assert.Empty(Regex.Matches(run.Execute("show"), "StickerSnapEffect"));
				JsonNode saved = JsonNode.Parse(File.ReadAllText(StickerFile(folder)));
				Assert.Equal("{\"x\":30,\"y\":-20}", (string)saved["Sticker_hall_1"]["Position"]);
				// Priorities follow placement order: 0 for the first sticker placed and 1 for the
				// second.
				Assert.Equal("0", (string)saved["Sticker_hall_1"]["Priority"]);
				Assert.Equal("1", (string)saved["Sticker_hall_2"]["Priority"]);
			}
		}

		[Fact]
		public void ShareWritesTheScreenshotForTheShareSheetAndCancelRestoresTheButtons()
		{
			using (GameRun run = MainMenu(out string folder))
			{
				Enter(run, "hall");
				Assert.True(run.Press("ThemeView.OnShareTapped"));
				// While sharing, the theme's UI holder is hidden from the dump.
				Assert.DoesNotContain("m_themeView/m_uiHolder", run.Execute("show"));
				// The screenshot is written to the cache folder before the share is confirmed.
				Assert.True(run.WaitUntil(() => File.Exists(Path.Combine(folder, "cache", "TelmeLorScreenshot.png"))));
				Assert.True(run.Press("ThemeView.OnShareConfirmTapped"));
				// The share call is logged with its title and the screenshot path, separated by
				// two bars.
				Assert.Contains("NativeShare: My Pixel Links picture||" + Path.Combine(folder, "cache", "TelmeLorScreenshot.png"), run.Log);

				Assert.True(run.Press("ThemeView.OnShareTapped"));
				// Cancelling brings the UI back and hides the share buttons and the logo again.
				Assert.True(run.Press("ThemeView.OnShareCancelTapped"));
				string screen = run.Execute("show");
				Assert.Contains("m_themeView/m_uiHolder", screen);
				Assert.DoesNotContain("m_themeView/m_shareButtons", screen);
				Assert.DoesNotContain("m_themeView/m_logo", screen);
			}
		}

		[Fact]
		public void BackReturnsToTheMainMenuAndTheRatingIsAskedOnce()
		{
			using (GameRun run = MainMenu(out string folder))
			{
				// The prompt flag is set before entering, so the theme asks for a rating on
				// arrival.
				run.SetStatic("TelmeLor.ThemeLocalDirector", "s_showRatingPrompt", true);
				Enter(run, "hall");
				Assert.True(run.WaitUntil(() => run.Execute("show").Contains("m_bodyText: Would you rate the game on the store?")));
				Assert.True(run.Press("PopupYesNoView.OnConfirmPressed"));
				// Confirming opens the store's page.
				Assert.Contains("OpenURL: https://play.google.com/", run.Log);

				Assert.True(run.Press("ThemeView.OnExitTapped"));
				Assert.True(run.WaitUntil(() => run.ActiveScene == "MainMenu"));
				Assert.True(run.Press("MainMenuView.OnExitOptionsPressed"));
				// Back closes the options menu that was opened just before.
				Assert.True(run.Press("InputService.OnBackPressed"));
				run.Wait(1.0f);
				Assert.DoesNotContain("/m_rootOptionsMenu", run.Execute("show"));
				// Setting the flag again does not bring the prompt back once it has been answered.
				run.SetStatic("TelmeLor.ThemeLocalDirector", "s_showRatingPrompt", true);
				Enter(run, "hall");
				run.Wait(1.0f);
				Assert.DoesNotContain("rate the game", run.Execute("show"));
			}
		}

		private static GameRun MainMenu(out string folder)
		{
			folder = GameRun.NewDataFolder();
			return MainMenuTests.MainMenu(folder);
		}

		/// <summary>Goes (back through the main menu when in a theme) into the theme; returns its screen.</summary>
		private static string Enter(GameRun run, string theme)
		{
			// Going back to the menu first keeps every entry on the same path; Theme_kitchen in
			// the dump shows that the menu's theme buttons are up.
			if (run.ActiveScene == "Theme")
			{
				Assert.True(run.Press("ThemeView.OnExitTapped"));
				Assert.True(run.WaitUntil(() => run.ActiveScene == "MainMenu" && run.Execute("show").Contains("Theme_kitchen")));
			}
			Assert.True(run.Press("ThemeButtonView@Theme_" + theme + ".OnTapped"));
			// The theme's first puzzle name in the dump marks the list as loaded.
			Assert.True(run.WaitUntil(() => run.ActiveScene == "Theme" && run.Execute("show").Contains("LinkPix_" + theme + "_1/m_name")));
			return run.Execute("show");
		}

		/// <summary>The puzzles completed in an earlier play.</summary>
		private static void Complete(GameRun run, string theme, params int[] indices)
		{
			foreach (int index in indices)
			{
				// Marks the puzzle at the zero-based index as completed.
				run.Service("TelmeLor.GameProgressService").SetStickerComplete(theme, index);
			}
		}

		/// <summary>Drags the last completed sticker from where it is (the host's pointer does not move).</summary>
		private static void Drag(GameRun run)
		{
			// Begin, drag and end fire in order with the pointer still, so the sticker is dropped
			// where it started.
			Assert.True(run.Press("DragHandler.OnBeginDrag"));
			Assert.True(run.Press("DragHandler.OnDrag"));
			Assert.True(run.Press("DragHandler.OnEndDrag"));
		}

		private static string StickerFile(string folder) => Path.Combine(folder, "cache", "theme_scratch_hall.json");

		/// <summary>A puzzle's saved progress, as the puzzle scene keeps it.</summary>
		private static dynamic Progress(GameRun run, string puzzleID)
		{
			// The progress type is found through the assembly of the progress service's type and
			// built with the puzzle ID as its only argument.
			Type type = ((object)run.Service("TelmeLor.GameProgressService")).GetType().Assembly.GetType("LinkPix.PuzzleProgressData");
			return Activator.CreateInstance(type, puzzleID);
		}
	}
}
