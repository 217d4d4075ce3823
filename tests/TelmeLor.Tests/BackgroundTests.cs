/*
 * Checks the game's background services end to end: tests start the game through GameRun, reach a
 * service by type name with GameRun.Service and call it through dynamic, advance frames with Wait
 * or WaitUntil, then check the console log or PlayFabStandIn.CloudScriptCalls. Restart tests reuse
 * one data folder across several GameRun instances, while the last test registers services on
 * GlobalDirector directly, with no GameRun.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

using CoreFramework;
using FrameworkOverlay;
using Xunit;

namespace TelmeLor.Tests
{
	/// <summary>The background services: push, the cloud script queue, the game settings and the inventory.</summary>
	public sealed class BackgroundTests
	{
		private const string k_mainMenu = "MainMenu";

		/// <summary>
		/// The last test rewards under "THEMES" and expects the item here, so tag matching is
		/// asserted to ignore case.
		/// </summary>
		private sealed class ThemeInventory : SpecialisedInventoryService<ThemeData>
		{
			protected override string GetInventoryTag() => "Themes";
		}

		/// <summary>
		/// Fails unless the main menu comes within WaitUntil's default 60 seconds, about 1800
		/// frames of 1/30 s.
		/// </summary>
		private static GameRun StartInMainMenu(string folder, bool serverReachable = true)
		{
			GameRun run = new GameRun(folder, serverReachable);
			Assert.True(run.WaitUntil(() => run.ActiveScene == k_mainMenu));
			return run;
		}

		private static List<string> CloudScriptCalls(GameRun run)
		{
			// The cast holds because only Player, TelmeLor and Stubs load into the run's own
			// context, so List<string> is one shared type. Entries read as function name, space,
			// argument.
			return (List<string>)run.GetStatic("PlayFab.PlayFabStandIn", "CloudScriptCalls");
		}

		[Fact]
		public void PushMessageReachesTheServerThroughItsCloudScriptFunction()
		{
			using (GameRun run = MainMenuTests.MainMenu(GameRun.NewDataFolder()))
			{
				run.Service("FrameworkOverlay.PushService").SendPushMessage("FRIEND1", "Challenge", "Beat my time");

				// The call may appear only after later frames, so the test waits; Single then also
				// rejects a second messagePlayer call.
				Assert.True(run.WaitUntil(() => CloudScriptCalls(run).Any(c => c.StartsWith("messagePlayer "))));
				string call = CloudScriptCalls(run).Single(c => c.StartsWith("messagePlayer "));
				Assert.Contains("\"targetId\":\"FRIEND1\"", call);
				Assert.Contains("\"messageData\":{\"Sender\":", call);
			}
		}

		[Fact]
		public void QueuedCloudScriptsWaitForTheLoginAndRunInOrderAfterARestart()
		{
			string folder = GameRun.NewDataFolder();
			StartupTests.FirstStart(folder);
			using (GameRun run = StartInMainMenu(folder, serverReachable: false))
			{
				dynamic cloudScript = run.Service("FrameworkOverlay.CloudScriptService");
				bool failed = false;
				// The server is unreachable, so the immediate call must fail within 2 seconds
				// while the queued calls wait.
				cloudScript.ImmediateCloudScript("now", null, null, (Action)(() => failed = true));
				cloudScript.QueueCloudScript("first");
				cloudScript.QueueCloudScript("second");
				run.Wait(2.0f);
				Assert.True(failed);
			}

			using (GameRun run = StartInMainMenu(folder))
			{
				// Now the server is reachable: the filter drops unrelated calls, and the queued
				// pair must go out in order, each with a null argument.
				Func<string[]> queued = () => CloudScriptCalls(run).Where(c => c.StartsWith("first") || c.StartsWith("second")).ToArray();
				Assert.True(run.WaitUntil(() => queued().Length == 2));
				Assert.Equal(new[] { "first null", "second null" }, queued());
			}
		}

		[Fact]
		public void SavedDatesReadBackTheSameUnderAnotherLocale()
		{
			string folder = GameRun.NewDataFolder();
			CultureInfo culture = CultureInfo.CurrentCulture;
			try
			{
				CultureInfo.CurrentCulture = new CultureInfo("en-US");
				StartupTests.FirstStart(folder);
				// The folder is written under en-US and read under de-DE. The finally block
				// restores the culture, which later tests in this process share.
				CultureInfo.CurrentCulture = new CultureInfo("de-DE");
				using (GameRun run = StartInMainMenu(folder))
				{
					Assert.Equal(3, Regex.Matches(run.Log, "Notification \\d+ cancelled").Count);
					Assert.DoesNotContain("[Exception]", run.Log);
				}
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
			}
		}

		[Fact]
		public void ProgressionEventWithOneLevelReachesAnalytics()
		{
			using (GameRun run = MainMenuTests.MainMenu(GameRun.NewDataFolder()))
			{
				run.Service("FrameworkOverlay.MetricsService").LogProgressStartEvent(new[] { "hall" });
				Assert.Contains("GameAnalytics: NewProgressionEvent(Start, hall)", run.Log);
			}
		}

		[Fact]
		public void GameSettingsComeFromTheFileTheMasterManifestNames()
		{
			using (GameRun run = MainMenuTests.MainMenu(GameRun.NewDataFolder()))
			{
				dynamic settings = run.Service("FrameworkOverlay.SettingsService");
				Assert.True(settings.m_loaded);
				Assert.False(settings.m_facebookInvitesEnabled);
				Assert.Equal(24, settings.m_friendCachingHours);
				Assert.Equal(3, settings.m_videoAdSpacing);
				Assert.Equal(30, settings.m_multiplayerRewardWin);
			}
		}

		[Fact]
		public void InventoryKeepsWhatIsAffordableOnTheServerAcrossRestarts()
		{
			string folder = GameRun.NewDataFolder();
			using (GameRun run = MainMenuTests.MainMenu(folder))
			{
				dynamic inventory = run.Service("FrameworkOverlay.InventoryService");
				inventory.Deposit("Key", 3);
				inventory.Withdraw("Key", 1);
				inventory.Deposit("Gem", 1);
				// Key ends at 3 - 1 = 2. Gem withdraws 5 of 1 and Coin withdraws from nothing, and
				// both are asserted to read 0.
				inventory.Withdraw("Gem", 5);
				inventory.Withdraw("Coin", 1);

				Assert.True(inventory.CanAfford("Key", 2));
				Assert.False(inventory.CanAfford("Key", 3));
				Assert.Equal(0, inventory.GetItemQuantity("Gem"));
				Assert.Equal(0, inventory.GetItemQuantity("Coin"));
				run.Wait(3.0f);
			}

			using (GameRun run = StartInMainMenu(folder))
			{
				dynamic inventory = run.Service("FrameworkOverlay.InventoryService");
				Assert.True(run.WaitUntil(() => inventory.GetItemQuantity("Key") == 2));
				Assert.False(inventory.CanAfford("Gem", 1));
			}

			// This start waits only until the inventory service is found, not for the main menu; a
			// deposit of 1 on the carried 2 must then read 3.
			using (GameRun run = new GameRun(folder))
			{
				Assert.True(run.WaitUntil(() => run.Service("FrameworkOverlay.InventoryService") != null));
				dynamic inventory = run.Service("FrameworkOverlay.InventoryService");
				inventory.Deposit("Key", 1);
				Assert.True(run.WaitUntil(() => inventory.GetItemQuantity("Key") == 3));
			}
		}

		[Fact]
		public void RewardGoesToTheInventoryRegisteredForItsTagElseIntoTheInventory()
		{
			// These services are registered on this test assembly's GlobalDirector, outside any
			// GameRun, and initialisation is completed before any lookup.
			GlobalDirector.RegisterService<ServerTimeService>();
			GlobalDirector.RegisterService<ConnectionService>();
			GlobalDirector.RegisterService<InventoryService>();
			GlobalDirector.RegisterService<ThemeInventory>();
			GlobalDirector.CompleteInitialisation();
			InventoryService inventory = GlobalDirector.Service<InventoryService>();
			ThemeInventory themes = GlobalDirector.Service<ThemeInventory>();

			inventory.RewardItem("THEMES", new InventoryItem("kitchen", 1));
			inventory.RewardItem("Stickers", new InventoryItem("lamp", 2));

			// Kitchen gets a model in the themes inventory and a tagged quantity in the main one.
			// Lamp's tag Stickers has no registered inventory, so it lands only in the main one.
			Assert.Equal("kitchen", themes.GetInventoryModel("kitchen").m_id);
			Assert.Equal(1, inventory.GetItemQuantity("kitchen"));
			Assert.True(inventory.GetItem("kitchen").HasTag("Themes"));
			Assert.Null(themes.GetInventoryModel("lamp"));
			Assert.Equal(2, inventory.GetItemQuantity("lamp"));
			Assert.True(inventory.GetItem("lamp").HasTag("Stickers"));
		}
	}
}
