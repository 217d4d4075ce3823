/*
 * Runs the game's start from a fresh or a reused data folder and checks where it lands. A new
 * account goes through the legal popups, an existing account goes straight to the main menu, and
 * an unreachable server brings either the retry popup or an offline start. FirstStart prepares a
 * folder by running one full first start, and other test classes share AnswerLegalPopups to get
 * past a new account.
 */
using System.Collections;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace TelmeLor.Tests
{
	public class StartupTests
	{
		private const string k_mainMenu = "MainMenu";

		[Fact]
		public void NewAccountAcceptsTheLegalPopupsAndReachesTheMainMenu()
		{
			string folder = GameRun.NewDataFolder();
			using (GameRun run = new GameRun(folder))
			{
				AnswerLegalPopups(run);

				Assert.True(run.WaitUntil(() => run.ActiveScene == k_mainMenu));
				Assert.Contains("Login result - NewAccount", run.Log);
				Assert.DoesNotContain("[Exception]", run.Log);
				// A first start leaves three notifications scheduled.
				Assert.Equal(3, ((ICollection)run.GetStatic("Assets.SimpleAndroidNotifications.NotificationManager", "Scheduled")).Count);
			}
			// The server files are read only after the run has been disposed.
			string[] serverFiles = Directory.GetFiles(Path.Combine(folder, "playfab", "files"), "*", SearchOption.AllDirectories);
			Assert.Contains(serverFiles, file => File.ReadAllText(file).Contains("TelmeLor"));
		}

		[Fact]
		public void ExistingAccountStartsWithoutAnyPopup()
		{
			string folder = GameRun.NewDataFolder();
			FirstStart(folder);
			// The notification file is read before the second run, so it holds the IDs saved by
			// the first start.
			string notifications = File.ReadAllText(Path.Combine(folder, "persistent", "Save", "LocalNotificationService.json"));

			using (GameRun run = new GameRun(folder))
			{
				Assert.True(run.WaitUntil(() => run.ActiveScene == k_mainMenu));
				Assert.Contains("Login result - ExistingAccount", run.Log);
				// Each match captures the digits after "ID": for one saved notification.
				MatchCollection firstStart = Regex.Matches(notifications, "\"ID\":(\\d+)");
				Assert.Equal(3, firstStart.Count);
				// Every ID saved by the first start is cancelled on the second start, while three
				// notifications are scheduled again.
				Assert.All(firstStart, id => Assert.Contains("Notification " + id.Groups[1].Value + " cancelled", run.Log));
				Assert.Equal(3, ((ICollection)run.GetStatic("Assets.SimpleAndroidNotifications.NotificationManager", "Scheduled")).Count);
			}
		}

		[Fact]
		public void OfflineFirstStartWaitsForRetryUntilTheServerAnswers()
		{
			string folder = GameRun.NewDataFolder();
			using (GameRun run = new GameRun(folder, serverReachable: false))
			{
				Assert.True(run.WaitUntil(() => run.Execute("show").Contains("You need an Internet connection")));
				// Twenty seconds with the server down bring no retry: the game stays in Startup
				// with a single NoConnection login.
				run.Wait(20.0f);
				Assert.Equal("Startup", run.ActiveScene);
				Assert.Single(Regex.Matches(run.Log, "Login result - NoConnection"));

				run.SetStatic("PlayFab.PlayFabStandIn", "Reachable", true);
				// Confirming the popup once the server is back retries the login, which then
				// reaches the legal popups.
				Assert.True(run.Press("PopupView.OnConfirmPressed"));
				AnswerLegalPopups(run);

				Assert.True(run.WaitUntil(() => run.ActiveScene == k_mainMenu));
				Assert.Contains("Login result - NewAccount", run.Log);
				Assert.DoesNotContain("[Exception]", run.Log);
			}
		}

		[Fact]
		public void RestartAfterTheLoginConnectsAgain()
		{
			using (GameRun run = MainMenuTests.MainMenu(GameRun.NewDataFolder()))
			{
				dynamic connection = run.Service("FrameworkOverlay.ConnectionService");
				bool connected = false;
				connection.Restart();
				// The callback is registered after Restart and must still be called once the
				// connection is back.
				connection.CallWhenConnected((System.Action)(() => connected = true));
				Assert.True(run.WaitUntil(() => connected));
			}
		}

		[Fact]
		public void OfflineLaterStartGoesOnWithoutTheServer()
		{
			string folder = GameRun.NewDataFolder();
			FirstStart(folder);

			using (GameRun run = new GameRun(folder, serverReachable: false))
			{
				// With an existing account saved, a missing server does not stop the start.
				Assert.True(run.WaitUntil(() => run.ActiveScene == k_mainMenu));
				Assert.Contains("Login result - NoConnection", run.Log);
				Assert.DoesNotContain("[Exception]", run.Log);
			}
		}

		internal static void FirstStart(string folder)
		{
			using (GameRun run = new GameRun(folder))
			{
				AnswerLegalPopups(run);
				Assert.True(run.WaitUntil(() => run.ActiveScene == k_mainMenu));
			}
		}

		internal static void AnswerLegalPopups(GameRun run)
		{
			// The privacy notice comes first and the yes/no popup second.
			Assert.True(run.Press("PopupPrivacyNoticeView.OnConfirmPressed"));
			Assert.True(run.Press("PopupYesNoView.OnConfirmPressed"));
		}
	}
}
