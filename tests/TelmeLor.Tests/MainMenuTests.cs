/*
 * Drives the game's main menu through a GameRun, reading the screen as text from Execute("show")
 * and checking the run's log for what the game did with ads, audio, purchases and analytics. Each
 * test starts on a fresh data folder, and a test that needs a second run reuses that folder, so
 * the second run reads what the first one saved. MainMenu starts a run, waits for the hint store's
 * text and hands the run back for the caller to dispose. FirstStart and SetUserData prepare a
 * folder before a run: the first plays a first start until the server side holds the player's data
 * file, and the second rewrites one key of that file and of the device's cached copy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;
using Xunit;

namespace TelmeLor.Tests
{
	public class MainMenuTests
	{
		/// <summary>
		/// The first hint offer as the screen prints it; MainMenu takes its appearance as the sign
		/// that the menu has finished setting up.
		/// </summary>
		private const string k_ready = "m_hintPurchaseText[0]: 10 hints for 15 credits";

		[Fact]
		public void ThemeListShowsEachThemeAndOpensOnlyTheUnlockedOnes()
		{
			using (GameRun run = MainMenu(GameRun.NewDataFolder()))
			{
				string screen = run.Execute("show");
				Assert.Contains("Theme_hall/m_themeName: Hall", screen);
				Assert.Contains("Theme_hall/m_themeProgress: 3 puzzles - 0 completed", screen);
				Assert.Contains("Theme_kitchen/m_themeProgress: Complete 2 more puzzles", screen);
				Assert.True(screen.IndexOf("Theme_hall") < screen.IndexOf("Theme_kitchen"));

				// The kitchen still needs two finished puzzles, so tapping it leaves the scene
				// unchanged even after two seconds.
				Assert.True(run.Press("ThemeButtonView@Theme_kitchen.OnTapped"));
				run.Wait(2.0f);
				Assert.Equal("MainMenu", run.ActiveScene);

				Assert.True(run.Press("ThemeButtonView@Theme_hall.OnTapped"));
				Assert.True(run.WaitUntil(() => run.ActiveScene == "Theme"));
				Assert.True(run.WaitUntil(() => run.Execute("show").Contains("LinkPix_hall_3")));
				Assert.Contains("Unity Ads: banner hidden", run.Log);
			}
		}

		[Fact]
		public void MenusOpenGoBackAndCloseAndTheAudioChoiceLasts()
		{
			string folder = GameRun.NewDataFolder();
			using (GameRun run = MainMenu(folder))
			{
				// Exiting first takes the root options menu off the screen; each following press
				// brings up one menu, and the checks make sure the menu before it has gone.
				Press(run, "OnExitOptionsPressed");
				Assert.DoesNotContain("/m_rootOptionsMenu", run.Execute("show"));
				Press(run, "OnStorePressed");
				Assert.Contains("/m_optionsMenu", run.Execute("show"));
				Press(run, "OnCreditsPressed");
				string screen = run.Execute("show");
				Assert.Contains("/m_creditsMenu", screen);
				Assert.DoesNotContain("/m_optionsMenu", screen);
				Press(run, "OnPrevOptionsPressed");
				Press(run, "OnPowerupPressed");
				screen = run.Execute("show");
				Assert.Contains("/m_powerupMenu", screen);
				Assert.DoesNotContain("/m_creditsMenu", screen);
				Press(run, "OnSettingsPressed");
				Assert.Contains("/m_settingsMenu", run.Execute("show"));
				Press(run, "OnExitOptionsPressed");
				Assert.DoesNotContain("/m_settingsMenu", run.Execute("show"));

				Assert.Contains("AudioSource: plays MusicMainMenu, looping", run.Log);
				Assert.Contains("AudioSource: plays EnterMenu", run.Log);
				Assert.DoesNotContain("/m_audioOffText", run.Execute("show"));
				Press(run, "OnAudioChangePressed");
				Assert.Contains("AudioSource: stops MusicMainMenu", run.Log);
				// Everything logged after this point comes after muting, so the substring check
				// further down shows whether support or legal still touched any AudioSource.
				int muted = run.Log.Length;
				Assert.DoesNotContain("/m_audioOnText", run.Execute("show"));
				Press(run, "OnSupportPressed");
				Assert.Contains("mailto:gamesupport@publisher.example?subject=TelmeLor%20Support%20-%20Version%3A%201.0.0%20-%20UserID%3A", run.Log);
				Press(run, "OnLegalPressed");
				Assert.Contains("OpenURL: https://www.publisher.example/gamespublishingEULA", run.Log);
				Assert.DoesNotContain("AudioSource", run.Log.Substring(muted));
			}
			// The same folder, with no legal popups to answer: the run must read the audio choice
			// back, so it starts muted and never touches an AudioSource.
			using (GameRun run = MainMenu(folder, firstStart: false))
			{
				string screen = run.Execute("show");
				Assert.Contains("/m_audioOffText", screen);
				Assert.DoesNotContain("/m_audioOnText", screen);
				Assert.DoesNotContain("AudioSource", run.Log);
			}
		}

		[Fact]
		public void HintsAreBoughtWithCreditsOrTheCreditsStoreIsOffered()
		{
			string folder = GameRun.NewDataFolder();
			FirstStart(folder);
			// 115 credits pay 15 for 10 hints and then 100 for 100 hints, which leaves 0; with no
			// hints at the start, that makes the 110 hints checked below.
			SetUserData(folder, "Bank", "{\"credits\": 115}");
			using (GameRun run = MainMenu(folder, firstStart: false))
			{
				Press(run, "OnHintPurchasePressed 0");
				Assert.True(run.WaitUntil(() => run.Execute("show").Contains("m_bodyText: Buy 10 hints for 15 credits?")));
				Assert.True(run.Press("PopupYesNoView.OnConfirmPressed"));
				Press(run, "OnHintPurchasePressed 1");
				Assert.True(run.WaitUntil(() => run.Execute("show").Contains("m_bodyText: Buy 100 hints for 100 credits?")));
				Assert.True(run.Press("PopupYesNoView.OnConfirmPressed"));
				Assert.Contains("m_hintAmountText: 110 hints - 0 credits", run.Execute("show"));
				Assert.Contains("NewResourceEvent(Sink, credits, 15, Purchase, Hints)", run.Log);

				// With 0 credits the 15-credit offer becomes a question about getting more, and
				// confirming it opens the list of credit packs.
				Press(run, "OnHintPurchasePressed 0");
				Assert.True(run.WaitUntil(() => run.Execute("show").Contains("m_bodyText: You have 0 credits. Get more?")));
				Assert.True(run.Press("PopupYesNoView.OnConfirmPressed"));
				Assert.Contains("m_creditPurchaseText[0]: 100 credits for $0.99", run.Execute("show"));
			}
		}

		[Fact]
		public void CreditsAreBoughtOnlyWhenPaidAndTheReceiptIsAccepted()
		{
			string folder = GameRun.NewDataFolder();
			using (GameRun run = MainMenu(folder))
			{
				Press(run, "OnCreditsPressed");
				Assert.Contains("m_creditPurchaseText[2]: 2000 credits for $9.99", run.Execute("show"));

				// Before the flags below are set, the purchase ends with the player told they have
				// not been charged.
				Press(run, "OnIAPPurchasePressed credits_100");
				Assert.True(run.WaitUntil(() => run.Execute("show").Contains("You have not been charged.")));
				Assert.True(run.Press("PopupYesNoView.OnConfirmPressed"));

				// The next purchase is paid and the server accepts its receipt; with both set, 500
				// credits arrive and no purchase stays open with the store.
				run.SetStatic("UnityEngine.Purchasing.UnityIAPStandIn", "NextPurchasePaid", true);
				run.SetStatic("PlayFab.PlayFabStandIn", "ReceiptsAccepted", true);
				Press(run, "OnIAPPurchasePressed credits_500");
				Assert.True(run.WaitUntil(() => run.Execute("show").Contains("m_bodyText: Your credits have been added.")));
				Assert.Contains("m_creditAmountText: 500 credits", run.Execute("show"));
				Assert.Empty(PendingPurchases(run));
				Assert.Contains("Unity Ads: banner hidden", run.Log);
				// A second's wait before the run is disposed; the next run on this folder checks
				// that the banner is not shown again after a purchase.
				run.Wait(1.0f);
			}
			using (GameRun run = MainMenu(folder, firstStart: false))
			{
				Assert.DoesNotContain("Unity Ads: banner shown", run.Log);
			}
		}

		[Fact]
		public void RewardedAdCreditsOnlyAFinishedAd()
		{
			using (GameRun run = MainMenu(GameRun.NewDataFolder()))
			{
				Assert.Contains("Unity Ads: banner shown", run.Log);
				// A tap without AdReady set gives no credit; a tap with it set gives 1 credit once
				// the video reports complete.
				Assert.True(run.Press("WatchForRewardView@m_rewardedAd.OnWatchAd"));
				run.Wait(1.0f);
				Assert.Contains("m_creditAmountText: 0 credits", run.Execute("show"));

				run.SetStatic("UnityEngine.Advertisements.UnityAdsStandIn", "AdReady", true);
				Assert.True(run.Press("WatchForRewardView@m_rewardedAd.OnWatchAd"));
				Assert.True(run.WaitUntil(() => run.Execute("show").Contains("m_headerText: Video complete")));
				Press(run, "OnCreditsPressed");
				Assert.Contains("m_creditAmountText: 1 credits", run.Execute("show"));
			}
		}

		[Fact]
		public void ThemeUnlocksWhenEnoughPuzzlesAreComplete()
		{
			string folder = GameRun.NewDataFolder();
			FirstStart(folder);
			// StickersComplete "0" counts as one finished hall puzzle and "0-1" further down as
			// two; the kitchen needs two, as the first test's "Complete 2 more" shows.
			SetUserData(folder, "Progression", "{\"Init\": true, \"Themes\": [{\"ThemeName\": \"hall\", \"StickersComplete\": \"0\"}]}");
			using (GameRun run = MainMenu(folder, firstStart: false))
			{
				string screen = run.Execute("show");
				Assert.Contains("Theme_hall/m_themeProgress: 3 puzzles - 1 completed", screen);
				Assert.Contains("Theme_kitchen/m_themeProgress: Complete 1 more puzzles", screen);
			}
			SetUserData(folder, "Progression", "{\"Init\": true, \"Themes\": [{\"ThemeName\": \"hall\", \"StickersComplete\": \"0-1\"}]}");
			using (GameRun run = MainMenu(folder, firstStart: false))
			{
				Assert.Contains("Theme_kitchen/m_themeProgress: 2 puzzles - 0 completed", run.Execute("show"));
				Assert.True(run.Press("ThemeButtonView@Theme_kitchen.OnTapped"));
				Assert.True(run.WaitUntil(() => run.ActiveScene == "Theme"));
			}
		}

		[Fact]
		public void ProgressOnTheServerOutlastsAFailedRetrievalWithoutTheDevicesCache()
		{
			string folder = GameRun.NewDataFolder();
			FirstStart(folder);
			SetUserData(folder, "Progression", "{\"Init\": true, \"Themes\": [{\"ThemeName\": \"hall\", \"StickersComplete\": \"0\"}]}");
			// A device without the cache of the server's data, while the server's file host fails to answer at first
			File.Delete(Path.Combine(folder, "persistent", "Save", "ServerDataService.json"));
			// The path is read before the move, because afterwards UserDataFile finds no file, and
			// it is needed to move the file back.
			string userData = UserDataFile(folder);
			File.Move(userData, userData + ".away");
			// Built directly instead of through MainMenu, so nothing waits for the menu's ready
			// text; the test waits only for the failed retrieval, then puts the file back and
			// gives the game three seconds.
			using (GameRun run = new GameRun(folder))
			{
				Assert.True(run.WaitUntil(() => run.Log.Contains("Retrieve Progress Failed")));
				File.Move(userData + ".away", userData);
				run.Wait(3.0f);
			}
			// The next run must still show the finished hall puzzle: the failed retrieval did not
			// replace the progress held on the server.
			using (GameRun run = MainMenu(folder, firstStart: false))
			{
				Assert.Contains("Theme_hall/m_themeProgress: 3 puzzles - 1 completed", run.Execute("show"));
			}
		}

		[Fact]
		public void ARefusedReceiptOrAnUnknownProductCreditsNothing()
		{
			using (GameRun run = MainMenu(GameRun.NewDataFolder()))
			{
				// The purchase is paid, but ReceiptsAccepted is not changed, so validation fails
				// and the purchase stays open with the store.
				run.SetStatic("UnityEngine.Purchasing.UnityIAPStandIn", "NextPurchasePaid", true);
				Press(run, "OnIAPPurchasePressed credits_100");
				Assert.True(run.WaitUntil(() => run.Execute("show").Contains("m_bodyText: The store's receipt could not be validated.")));
				Assert.Equal(new[] { "credits_100" }, PendingPurchases(run));
				Assert.True(run.Press("PopupYesNoView.OnConfirmPressed"));
				// A product id that is not among the credit packs ends with the not-charged
				// message and adds no credits.
				Press(run, "OnIAPPurchasePressed credits_999");
				Assert.True(run.WaitUntil(() => run.Execute("show").Contains("You have not been charged.")));
				Assert.Contains("m_creditAmountText: 0 credits", run.Execute("show"));
			}
		}

		/// <summary>A started game whose main menu has set up its themes and menus.</summary>
		internal static GameRun MainMenu(string folder, bool firstStart = true)
		{
			GameRun run = new GameRun(folder);
			// A first start has the legal popups to answer, which StartupTests.AnswerLegalPopups
			// does; later runs on the folder go straight to waiting for the ready text.
			if (firstStart)
			{
				StartupTests.AnswerLegalPopups(run);
			}
			Assert.True(run.WaitUntil(() => run.Execute("show").Contains(k_ready)));
			return run;
		}

		/// <summary>The paid purchases that the game has left open with the store, not yet confirmed.</summary>
		private static List<string> PendingPurchases(GameRun run)
		{
			// The store's list of open product ids, read through GetStatic and cast; the tests
			// compare it with an empty list or with a single id.
			return (List<string>)run.GetStatic("UnityEngine.Purchasing.UnityIAPStandIn", "PendingPurchases");
		}

		private static void Press(GameRun run, string handler)
		{
			Assert.True(run.Press("MainMenuView." + handler));
		}

		/// <summary>A first start that goes on until the server holds the player's data.</summary>
		private static void FirstStart(string folder)
		{
			using (GameRun run = MainMenu(folder))
			{
				// UserDataFile returns null until the file is written, so this waits until the
				// server side has saved the player's data before the run is disposed.
				Assert.True(run.WaitUntil(() => UserDataFile(folder) != null));
			}
		}

		/// <summary>Sets a key of the player's data on the server and in the device's cache, as an earlier play would have left it.</summary>
		private static void SetUserData(string folder, string key, string json)
		{
			JsonNode userData = JsonNode.Parse(File.ReadAllText(UserDataFile(folder)));
			// Only the given key is replaced; the player's other keys stay as the game wrote them.
			userData[key] = JsonNode.Parse(json);
			File.WriteAllText(UserDataFile(folder), userData.ToJsonString());
			string cache = Path.Combine(folder, "persistent", "Save", "ServerDataService.json");
			JsonNode cached = JsonNode.Parse(File.ReadAllText(cache));
			// A fresh parse of the same text puts a copy of the whole updated player data under
			// the cache's UserData key, so the cache and the server hold the same content.
			cached["UserData"] = JsonNode.Parse(userData.ToJsonString());
			File.WriteAllText(cache, cached.ToJsonString());
		}

		private static string UserDataFile(string folder)
		{
			// Searches every folder below title_player_account, because the account's own folder
			// name is not known here, and skips paths that contain "pending". Array.Find returns
			// null when no path matches, and FirstStart waits on that.
			string[] files = Directory.GetFiles(Path.Combine(folder, "playfab", "files", "title_player_account"), "UserData.json", SearchOption.AllDirectories);
			return Array.Find(files, file => !file.Contains("pending"));
		}
	}
}
