/*
 * Plays the hall's first puzzle by sending pointer events to the board's cells, each named
 * m_cellPrefab_ followed by its index. It then checks what the game writes: the links in the
 * puzzle's progress file under cache, the board's picture under persistent, and the objects the
 * host keeps. OpenPuzzle reaches the puzzle through the main menu and, on a first start, pages
 * through the tutorial. Link turns a list of cells into pointer down, enter and up events, and
 * Solve links every path of k_solution. Every Tap waits a tenth of a second, which matters in the
 * tests that time double taps.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.Json;
using Xunit;

namespace TelmeLor.Tests
{
	public class PuzzleTests
	{
		// The paths of the hall's first puzzle (5 x 5), by cell index; a far cell is entered straight after the start
		private static readonly int[][] k_solution = { new[] { 0, 5 }, new[] { 1, 3 }, new[] { 4, 9 }, new[] { 6, 8 }, new[] { 10, 15 },
			new[] { 11, 12 }, new[] { 13 }, new[] { 14, 19 }, new[] { 16, 18 }, new[] { 20, 22 }, new[] { 23, 24 } };

		[Fact]
		public void LinkingCompletesChainsOfTheirNumberAndDropsReleasedOnes()
		{
			string folder = GameRun.NewDataFolder();
			using (GameRun run = OpenPuzzle(folder))
			{
				// The board places cell 5 below cell 0, and their link images turn
				Link(run, 0, 5);
				// Indices run along rows of five, so 5 lies directly under 0; the start cell's
				// selected image and the end cell's highlight face opposite ways, at 270 and 90
				// degrees.
				Assert.Equal(270.0f, Cell(run, 0).transform.Find("m_selectedImage").localEulerAngles.z);
				Assert.Equal(90.0f, Cell(run, 5).transform.Find("m_selectedHighlightImage").localEulerAngles.z);
				run.Wait(0.3f);
				// 0.3 s later the cell's scale has settled at its board size over the picture's 12
				// pixels: 1024 / 5 = 204.8, and 204.8 / 12 ≈ 17.07.
				Assert.Equal(204.8 / 12.0, (double)Cell(run, 5).transform.localScale.x, 4);
				Link(run, 1, 3);
				Link(run, 13);
				// Cell 3 was entered straight from 1, and the saved link fills in 2 between them;
				// 13 on its own makes a one-cell link.
				Assert.Equal("[[0,5],[1,2,3],[13]]", Links(folder));
				// The board's picture, 5 by 5 cells of 12 pixels, has cell 2 (top row, from its top left) in the colour of link 1-2-3
				byte[] png = File.ReadAllBytes(Path.Combine(folder, "persistent", "TelmeLorPuzzleProgress.png"));
				// The width and height come from the PNG's IHDR chunk at bytes 16 and 20; both are
				// 60, which is 5 cells × 12 pixels.
				Assert.Equal(60, BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(16)));
				Assert.Equal(60, BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(20)));
				// Each decompressed row is one filter byte followed by 60 RGBA pixels: 1 + 240 =
				// 241 bytes, for 60 rows.
				byte[] rows = new byte[60 * (1 + 60 * 4)];
				// The image data is read as a single IDAT chunk straight after IHDR: its length
				// sits at byte 33 (an 8-byte signature plus the 25-byte IHDR chunk) and its data
				// starts at byte 41.
				new ZLibStream(new MemoryStream(png, 41, BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(33))), CompressionMode.Decompress).ReadExactly(rows);
				// Pixel row 6, column 30 lies inside the top row's third cell (pixels 0 to 11
				// down, 24 to 35 across); its four bytes are read after skipping the row's filter
				// byte.
				Assert.Equal("8B4513FF", Convert.ToHexString(rows, 6 * (1 + 60 * 4) + 1 + 30 * 4, 4));

				// While dragging, a two-cell chain from 6 to 7 shows its length in the floater;
				// released without completing, it leaves the saved links unchanged.
				Tap(run, "OnPointerDown", 6);
				Tap(run, "OnPointerEnter", 7);
				Assert.Contains("m_linkInfoFloater: 2", run.Execute("show"));
				Tap(run, "OnPointerUp", 7);
				Assert.DoesNotContain("m_linkInfoFloater", run.Execute("show"));
				Assert.Equal("[[0,5],[1,2,3],[13]]", Links(folder));
			}
		}

		[Fact]
		public void OnlyADoubleTapWithinFourTenthsOfASecondUndoesACompletedLink()
		{
			string folder = GameRun.NewDataFolder();
			using (GameRun run = OpenPuzzle(folder))
			{
				Link(run, 0, 5);
				Link(run, 1, 3);
				// Keeps the taps clear of the pointer-up that ended the last link.
				run.Wait(0.5f);
				Tap(run, "OnPointerUp", 0);
				run.Wait(0.5f);
				// With Tap's own 0.1 s, these two taps are 0.6 s apart, over the 0.4 s limit, so
				// link 0-5 stays.
				Tap(run, "OnPointerUp", 0);
				Assert.Equal("[[0,5],[1,2,3]]", Links(folder));
				Tap(run, "OnPointerUp", 2);
				run.Wait(0.2f);
				// 0.2 s plus 0.1 s makes 0.3 s, within the limit, so a double tap on 2, the middle
				// of 1-2-3, undoes that whole link.
				Tap(run, "OnPointerUp", 2);
				Assert.Equal("[[0,5]]", Links(folder));
			}
		}

		[Fact]
		public void QuittingSavesTheLinksAndReopeningPutsThemBack()
		{
			string folder = GameRun.NewDataFolder();
			using (GameRun run = OpenPuzzle(folder))
			{
				Link(run, 0, 5);
				Link(run, 1, 3);
				Assert.True(run.Press("PuzzleView.OnQuitTapped"));
				Assert.True(run.Press("PopupYesNoView.OnConfirmPressed"));
				// After the quit is confirmed the theme returns, listing the puzzle as not
				// complete.
				Assert.True(run.WaitUntil(() => run.Execute("show").Contains("LinkPix_hall_1/m_backgroundNotComplete")));
			}
			using (GameRun run = OpenPuzzle(folder, firstStart: false))
			{
				// Linking 0 and 5 again leaves a single 0-5 link, not two.
				Link(run, 0, 5);
				Assert.Equal("[[0,5],[1,2,3]]", Links(folder));
				// This wait separates the double tap from the pointer-up on 5 that ended the link
				// just made.
				run.Wait(0.5f);
				Tap(run, "OnPointerUp", 5);
				Tap(run, "OnPointerUp", 5);
				Assert.Equal("[[1,2,3]]", Links(folder));
			}
		}

		[Fact]
		public void CompletingThePuzzleShowsTheStickerAndReturnsToTheTheme()
		{
			string folder = GameRun.NewDataFolder();
			using (GameRun run = OpenPuzzle(folder))
			{
				Solve(run);
				Assert.True(run.WaitUntil(() => run.Log.Contains("ToastAchievement(Clone)") || run.Execute("show").Contains("ToastAchievement(Clone)")));
				Assert.True(run.Press("PuzzleButtonComponent@m_nextButton.OnClicked"));
				// A first solve earns the best time badge.
				Assert.Contains("m_bestTimeBadge", run.Execute("show"));
				Assert.True(run.Press("PuzzleView.OnStickerDismissTapped"));
				Assert.True(run.Press("PuzzleButtonComponent@m_quitButton.OnClicked"));
				Assert.True(run.WaitUntil(() => run.Execute("show").Contains("LinkPix_hall_1/m_replayButton")));
				Assert.Contains("\"Complete\":true", File.ReadAllText(ProgressFile(folder)));
				Assert.DoesNotContain("[Exception]", run.Log);
			}
		}

		[Fact]
		public void HintsFillAPathOrOpenTheHintsAndCreditsMenus()
		{
			string folder = GameRun.NewDataFolder();
			using (GameRun run = OpenPuzzle(folder))
			{
				Assert.True(run.Press("PuzzleView.OnHintTapped"));
				// With no hints, using one on cell 2 opens the hints menu instead; buying there
				// with no credits leads on to the credits menu.
				Tap(run, "OnPointerDown", 2);
				Assert.Contains("m_hintsMenuView/m_hintsInfoText: 0 hints - 0 credits", run.Execute("show"));
				Assert.True(run.Press("HintsMenuView.OnHintTapped 0"));
				Assert.True(run.Press("PopupYesNoView.OnConfirmPressed"));
				Assert.Contains("m_creditsMenuView/m_creditsInfoText", run.Execute("show"));
				Assert.True(run.Press("CreditsMenuView.OnExitTapped"));

				// 15 credits pay for the first offer, 10 hints.
				run.Service("CoreFramework.BankService").Deposit("credits", 15);
				Assert.True(run.Press("HintsMenuView.OnHintTapped 0"));
				Assert.True(run.Press("PopupYesNoView.OnConfirmPressed"));
				Assert.Contains("m_hintText: 10", run.Execute("show"));
				Assert.True(run.Press("HintsMenuView.OnExitTapped"));
				Assert.True(run.Press("PuzzleView.OnHintTapped"));
				// The hint fills the whole path through cell 2, 1-2-3, and uses one of the 10
				// hints.
				Tap(run, "OnPointerDown", 2);
				Assert.Equal("[[1,2,3]]", Links(folder));
				Assert.Contains("m_hintText: 9", run.Execute("show"));
			}
		}

		[Fact]
		public void TheFirstPuzzleRunsTheTutorialThenStartsTheTimer()
		{
			string folder = GameRun.NewDataFolder();
			// tutorial: false stops OpenPuzzle from paging through, so the tutorial is still up
			// for this test to go through its six pages.
			using (GameRun run = OpenPuzzle(folder, tutorial: false))
			{
				Assert.Contains("m_tutorialHolder", run.Execute("show"));
				for (int page = 0; page < 6; page++)
				{
					Assert.True(run.Press("PuzzleView.OnNextTutorialTapped"));
					run.Wait(0.5f);
				}
				// The timer stood still through the tutorial and runs from its end, half a second ago
				string screen = run.Execute("show");
				Assert.DoesNotContain("m_tutorialHolder", screen);
				Assert.Contains("m_timeText: 00:00", screen);
				// TutorialDone is saved, so the second run on this folder opens the puzzle without
				// the tutorial.
				Assert.True(run.Service("FrameworkOverlay.PlayerProgressionService").TutorialDone);
				run.Wait(2.0f);
				Assert.Contains("m_timeText: 00:02", run.Execute("show"));
			}
			using (GameRun run = OpenPuzzle(folder, firstStart: false, tutorial: false))
			{
				Assert.DoesNotContain("m_tutorialHolder", run.Execute("show"));
			}
		}

		[Fact]
		public void ZoomingOutNearTheEndHighlightsTheUnusedNumbers()
		{
			string folder = GameRun.NewDataFolder();
			using (GameRun run = OpenPuzzle(folder))
			{
				// Every path except the last, {23, 24}, is linked, which leaves those two numbers
				// unused.
				foreach (int[] path in k_solution.Take(k_solution.Length - 1))
				{
					Link(run, path);
				}
				Assert.True(run.Press("PuzzleView.OnZoomSliderChanged 0.5"));
				// A level that is no number is that line's error, and the game reads on
				Assert.StartsWith("error: ", run.Execute("call PuzzleView.OnZoomSliderChanged half"));
				// 5 cells across the 1024 board: 204.8 each
				dynamic board = Objects(run).First(o => o.name == "m_gridView");
				// At level 0.5 the board grows by 0.5 × 150 / 204.8, about 0.366, to a scale of
				// about 1.366.
				Assert.Equal(1.0 + 0.5 * 150.0 / 204.8, (double)board.transform.localScale.x, 4);
				// The first and last columns leave the screen; a pan keeps the board where it is
				Assert.DoesNotContain("m_cellPrefab_0/m_numberText: 2", run.Execute("show"));
				Assert.True(run.Press("PuzzleView.OnGridScrolled"));
				string shown = run.Execute("show");
				Assert.DoesNotContain("m_cellPrefab_0/m_numberText: 2", shown);
				Assert.Contains("m_cellPrefab_12/m_numberText: 2", shown);
				// While zoomed in, no unused number is highlighted; back at level 0, cell 23 is
				// highlighted and cell 22, part of the linked path 20-22, is not.
				Assert.DoesNotContain("m_cellPrefab_23/m_highlightImage", shown);
				Assert.True(run.Press("PuzzleView.OnZoomSliderChanged 0"));
				Assert.Contains("m_cellPrefab_0/m_numberText: 2", run.Execute("show"));
				Assert.Contains("m_cellPrefab_23/m_highlightImage", run.Execute("show"));
				Assert.DoesNotContain("m_cellPrefab_22/m_highlightImage", run.Execute("show"));
			}
		}

		[Fact]
		public void ResetClearsTheProgress()
		{
			string folder = GameRun.NewDataFolder();
			using (GameRun run = OpenPuzzle(folder))
			{
				Link(run, 0, 5);
				// Keeps the last component of the current m_hintsInfoText object, found through
				// the host's ComponentsOf by reflection, so it can still be checked after the
				// reset replaces the board.
				dynamic oldHintsText = ((IEnumerable<object>)run.Type("UnityEngine.Host").GetMethod("ComponentsOf").Invoke(null, new object[] { Objects(run).First(o => o.name == "m_hintsInfoText") })).Cast<dynamic>().Last();
				Assert.True(run.Press("PuzzleButtonComponent@m_resetButton.OnClicked"));
				Assert.True(run.Press("PopupYesNoView.OnConfirmPressed"));
				Assert.Equal("[]", Links(folder));

				// The reloaded puzzle (cells from 25 on) alone opens its hints menu: the view left by the reset stays as it was
				Assert.True(run.WaitUntil(() => run.Execute("show").Contains("m_cellPrefab_49")));
				run.Wait(1.0f);
				Assert.True(run.Press("PuzzleView.OnHintTapped"));
				// Cell 27 is the reloaded board's cell 2 (25 + 2).
				Tap(run, "OnPointerDown", 27);
				Assert.Contains("m_hintsMenuView/m_hintsInfoText: 0 hints - 0 credits", run.Execute("show"));
				// A null text counts as empty here.
				Assert.Equal("", (string)oldHintsText.text ?? "");
			}
		}

		[Fact]
		public void AChainCompletesOnlyOnTheSameNumberWithNoThirdNumberAndTrimsWhenGoingBack()
		{
			string folder = GameRun.NewDataFolder();
			using (GameRun run = OpenPuzzle(folder))
			{
				Link(run, 0, 1);
				Link(run, 6, 11, 16);
				// Neither attempt completes a chain, so no progress file has been written yet.
				Assert.False(File.Exists(ProgressFile(folder)));

				Tap(run, "OnPointerDown", 16);
				Tap(run, "OnPointerEnter", 17);
				Tap(run, "OnPointerEnter", 12);
				// Going back into 17 trims 12 from the chain, which then ends on 18 and completes.
				Tap(run, "OnPointerEnter", 17);
				Tap(run, "OnPointerEnter", 18);
				Assert.Equal("[[16,17,18]]", Links(folder));
			}
		}

		[Fact]
		public void TheHintButtonHidesOnceEveryPathIsSolvedAndASlowerReplayKeepsTheBestTime()
		{
			string folder = GameRun.NewDataFolder();
			using (GameRun run = OpenPuzzle(folder))
			{
				// After linking 13 alone, paths are still left to solve, so the hint button stays
				// on screen.
				Link(run, 13);
				Assert.Contains("m_powerupHintView", run.Execute("show"));
				Solve(run);
				Assert.True(run.WaitUntil(() => !run.Execute("show").Contains("m_powerupHintView")));
				Assert.True(run.WaitUntil(() => run.Execute("show").Contains("m_bestTimeBadge")));
			}
			using (GameRun run = OpenPuzzle(folder, firstStart: false))
			{
				// The second solve starts three seconds later than the first, so its time is
				// slower and no best time badge appears.
				run.Wait(3.0f);
				Solve(run);
				Assert.True(run.WaitUntil(() => run.Execute("show").Contains("m_nextButton")));
				Assert.DoesNotContain("m_bestTimeBadge", run.Execute("show"));
			}
		}

		// Starts the game on the folder, opens the hall's first puzzle and, unless asked not to, pages through the tutorial
		private static GameRun OpenPuzzle(string folder, bool firstStart = true, bool tutorial = true)
		{
			GameRun run = MainMenuTests.MainMenu(folder, firstStart);
			Assert.True(run.Press("ThemeButtonView@Theme_hall.OnTapped"));
			Assert.True(run.Press("PuzzleButtonView@LinkPix_hall_1.OnTapped"));
			// Cell 24 is the last of the 25, so the whole board has been built; the extra second
			// passes before any tap is sent.
			Assert.True(run.WaitUntil(() => run.Execute("show").Contains("m_cellPrefab_24")));
			run.Wait(1.0f);
			// The tutorial is paged through only on a first start, the only run in which it
			// appears.
			for (int page = 0; firstStart && tutorial && page < 6; page++)
			{
				Assert.True(run.Press("PuzzleView.OnNextTutorialTapped"));
				run.Wait(0.5f);
			}
			return run;
		}

		private static void Solve(GameRun run)
		{
			foreach (int[] path in k_solution)
			{
				Link(run, path);
			}
		}

		private static void Link(GameRun run, params int[] cells)
		{
			// A one-cell path gets a down and an up on the same cell.
			Tap(run, "OnPointerDown", cells[0]);
			foreach (int cell in cells.Skip(1))
			{
				Tap(run, "OnPointerEnter", cell);
			}
			Tap(run, "OnPointerUp", cells.Last());
		}

		private static void Tap(GameRun run, string handler, int cell)
		{
			// A handler that runs prints nothing, and any error text that comes back fails the
			// check. The tenth of a second after each event is part of every timing the tests
			// depend on.
			Assert.Equal(string.Empty, run.Execute("call CellView@m_cellPrefab_" + cell + "." + handler));
			run.Wait(0.1f);
		}

		private static dynamic Cell(GameRun run, int cell)
		{
			return Objects(run).First(o => o.name == "m_cellPrefab_" + cell);
		}

		private static IEnumerable<dynamic> Objects(GameRun run)
		{
			// The host's list of all its objects, read through GetStatic and enumerated as
			// dynamic.
			return ((IEnumerable<object>)run.GetStatic("UnityEngine.Host", "Objects")).Cast<dynamic>();
		}

		private static string ProgressFile(string folder)
		{
			// The file exists only once a link has been completed on the puzzle.
			return Path.Combine(folder, "cache", "puzzle_progress_LinkPix_hall_1.json");
		}

		private static string Links(string folder)
		{
			// GetRawText returns the Links array's JSON exactly as written, so the tests compare
			// exact text; reading throws if the file is missing.
			return JsonDocument.Parse(File.ReadAllText(ProgressFile(folder))).RootElement.GetProperty("Links").GetRawText();
		}
	}
}
