/*
 * Runs the overlay's pages (games, friends, profile and achievements) on top of the main menu that
 * MainMenuTests.MainMenu prepares, pressing handlers by name and reading the screen with
 * Execute("show"). Shows is the usual wait: it polls until a text is on screen and then gives the
 * page a second, so the checks after it see a finished page. Some tests call the game's services
 * directly through run.Service and dynamic dispatch to log events or set server data. One test
 * adds friends through the PlayFab type's AddFriend hook before the friends page loads. A test
 * reuses its folder when a later run must read what an earlier one saved.
 */
using System.Collections.Generic;
using Xunit;

namespace TelmeLor.Tests
{
	public class OverlayTests
	{
		/// <summary>
		/// A friend's id; with no other name set, its display name shows as the id itself.
		/// </summary>
		private const string k_friendID = "0123456789ABCDEF";
		/// <summary>
		/// A second account, added with the "request" tag so that it appears as a pending friend
		/// request.
		/// </summary>
		private const string k_requestID = "FEDCBA9876543210";

		[Fact]
		public void OverlayOpensOnTheGamesPageChangesPagesAndTheBackButtonLeavesIt()
		{
			using (GameRun run = Overlay())
			{
				Assert.True(run.Press("OverlayLocalDirector.RequestPageChange Profile"));
				Shows(run, "m_profileItem/m_score: 0 trophies");
				Assert.DoesNotContain("/m_gamesPageView", run.Execute("show"));

				// Away from the games page, the back button runs the page's own back: the profile closes its panel
				Assert.True(run.Press("ProfilePageView.OnProfilePanelSelected"));
				Assert.Contains("/m_profilePicturesPanel", run.Execute("show"));
				Assert.True(run.Press("InputService.OnBackPressed"));
				Assert.DoesNotContain("/m_profilePicturesPanel", run.Execute("show"));
				Assert.Equal("Overlay", run.ActiveScene);

				Assert.True(run.Press("OverlayLocalDirector.RequestPageChange Games"));
				Shows(run, "/m_gamesPageView");
				// On the games page the same back button leaves the overlay for the main menu.
				Assert.True(run.Press("InputService.OnBackPressed"));
				Assert.True(run.WaitUntil(() => run.ActiveScene == "MainMenu"));
				Assert.DoesNotContain("[Exception]", run.Log);
			}
		}

		[Fact]
		public void GamesListTheVisibleGamesAndADetailOpensItsStoreAndCrossPromo()
		{
			using (GameRun run = MainMenuTests.MainMenu(GameRun.NewDataFolder()))
			{
				// The main menu's cross promotion shows a game other than the running one; the
				// empty text after "m_name: " makes the wait match any name.
				Shows(run, "CrossPromoView/m_gameItem/m_name: ");
				Assert.DoesNotContain("CrossPromoView/m_gameItem/m_name: TelmeLor", run.Execute("show"));
				Assert.True(run.Press("GameItem@m_gameItem.OnPressed"));
				Shows(run, "/m_gameDetailPageView/m_storeButtonHolder");
				Assert.True(run.Press("InputService.OnBackPressed"));

				// Going back from the promoted game's detail lands on the overlay's games list,
				// which does include TelmeLor, unlike the promotion.
				Shows(run, "m_gamesHolder/WordGarden/m_name: Word Garden");
				Assert.Contains("m_gamesHolder/TelmeLor/m_name: TelmeLor", run.Execute("show"));
				Assert.True(run.Press("GameItem@PicrossPark.OnPressed"));
				Shows(run, "m_gameDescription: Fill the grid from the clues");
				// Inside a detail, pressing the game item opens that game's store page.
				Assert.True(run.Press("GameItem@m_gameItem.OnPressed"));
				Assert.Contains("Application.OpenURL: https://play.google.com/store/apps/details?id=com.talnefen.picrosspark", run.Log);

				Assert.True(run.Press("InputService.OnBackPressed"));
				Assert.True(run.Press("GameItem@TelmeLor.OnPressed"));
				Shows(run, "m_gameDescription: Link the numbers");
				// The running game's own detail has no store button.
				Assert.DoesNotContain("/m_storeButtonHolder", run.Execute("show"));
			}
		}

		[Fact]
		public void FriendsShowTheServerFriendsAddByCodeAnswerRequestsAndOpenAProfile()
		{
			using (GameRun run = MainMenuTests.MainMenu(GameRun.NewDataFolder()))
			{
				// Both accounts are added before the friends page opens, so its first load sees
				// one friend and one request.
				AddFriend(run, k_friendID);
				AddFriend(run, k_requestID, "request");
				Open(run, "Friends");
				Shows(run, "m_friendsHolder/" + k_friendID + "/m_displayName: " + k_friendID);
				Assert.Contains("m_requestsText: 1", run.Execute("show"));

				// The code is set directly as the field's text and then sent; the logged server
				// call carries that code as playerID.
				Assert.True(run.Press("TMP_InputField@m_inputField.set_text 1111222233334444"));
				Assert.True(run.Press("FriendsPageView.OnAddFriend"));
				Shows(run, "m_bodyText: Your friend request was sent to 1111222233334444.");
				Assert.Contains("makeFriendRequest {\"playerID\":\"1111222233334444\"}", run.Log);
				Assert.True(run.Press("PopupView.OnConfirmPressed"));

				Assert.True(run.Press("FriendsPageView.OnRequestButtonPressed"));
				Shows(run, k_requestID + " wants to be your friend");
				Assert.True(run.Press("PopupYesNoView.OnConfirmPressed"));
				Assert.True(run.WaitUntil(() => run.Log.Contains("acceptFriendRequest {\"playerID\":\"" + k_requestID + "\"}")));

				Assert.True(run.Press("FriendsPageView.OnShareCodePressed"));
				// The share text carries the player's own code as four groups of four word
				// characters.
				Assert.Matches("NativeShare: Play TelmeLor with me\\|Add me as a friend with my code \\w{4} \\w{4} \\w{4} \\w{4}", run.Log);

				Assert.True(run.Press("ProfileItem@" + k_friendID + ".OnButtonPressed"));
				Shows(run, "m_inviteDescription: Invite your friend to play TelmeLor");
				// Removing a friend asks first and then reports; confirming the report returns to
				// the friends page.
				Assert.True(run.Press("FriendProfilePageView.OnFriendRemovedPressed"));
				Assert.True(run.Press("PopupYesNoView.OnConfirmPressed"));
				Shows(run, "is no longer your friend");
				Assert.True(run.Press("PopupView.OnConfirmPressed"));
				Shows(run, "/m_friendsPageView");
				Assert.DoesNotContain("[Exception]", run.Log);
			}
		}

		[Fact]
		public void ProfileChecksAndSavesTheNameSavesThePictureAndSwitchesLanguage()
		{
			using (GameRun run = MainMenuTests.MainMenu(GameRun.NewDataFolder()))
			{
				Open(run, "Profile");
				Shows(run, "m_googleStateComponent/signedout");

				// Each of the two refused names gets the refusal popup, and the test waits half a
				// second after confirming before it sends the next name.
				foreach (string refused in new[] { "Al", "Shitface" })
				{
					Assert.True(run.Press("ProfilePageView.OnNameChanged " + refused));
					Shows(run, "m_headerText: Name refused");
					Assert.True(run.Press("PopupView.OnConfirmPressed"));
					run.Wait(0.5f);
				}
				Assert.True(run.Press("ProfilePageView.OnNameChanged Alice"));
				Shows(run, "m_bodyText: You are now called Alice.");
				// A second after the new name is announced, the overlay's loading blocker is still
				// on screen; the profile shows Alice only after the popup is confirmed.
				run.Wait(1.0f);
				Assert.Contains("OverlayLocalDirector/m_loadingBlocker", run.Execute("show"));
				Assert.True(run.Press("PopupView.OnConfirmPressed"));
				Shows(run, "m_profileItem/m_displayName: Alice");

				Assert.True(run.Press("ProfilePageView.OnProfilePanelSelected"));
				Assert.True(run.Press("ProfilePictureItem@ProfilePictures/Cat.png.OnPressed"));
				// The picture choice is checked on ProfileService, polled until its id matches,
				// not on the screen.
				Assert.True(run.WaitUntil(() => run.Service("FrameworkOverlay.ProfileService").GetProfilePictureID() == "ProfilePictures/Cat.png"));

				Assert.True(run.Press("ProfilePageView.OnGoogleConnectButtonPressed"));
				Assert.True(run.Press("ProfilePageView.OnFBConnectButtonPressed"));
				Assert.True(run.Press("ProfilePageView.OnReadMessagePressed"));
				Shows(run, "m_messageButton/m_amountText: 0");

				Assert.True(run.Press("LanguagePanel.OnLanguagePressed"));
				Assert.True(run.Press("LanguageItem@French.OnPressed"));
				// The language change shows once the overlay is left: the main menu's first hint
				// offer reads in French.
				Assert.True(run.Press("OverlayLocalDirector.OnExitOverlay"));
				Shows(run, "m_hintPurchaseText[0]: 10 indices pour 15 crédits");
				Assert.DoesNotContain("[Exception]", run.Log);
			}
		}

		[Fact]
		public void ProfileScoreCountsEachGameOnce()
		{
			using (GameRun run = MainMenuTests.MainMenu(GameRun.NewDataFolder()))
			{
				dynamic server = run.Service("FrameworkOverlay.ServerDataService");
				// A game record whose Achievements list holds one entry. It is stored both as the
				// game's own data and inside the profile's GameList, and the score still counts
				// one trophy, not two.
				Dictionary<string, object> game = new Dictionary<string, object> { { "Achievements", new List<object> { 0L } } };
				server.UpdateGlobalData("TelmeLor", game);
				server.UpdateGlobalData("Profile", new Dictionary<string, object> { { "GameList", new Dictionary<string, object> { { "TelmeLor", game } } } });
				Open(run, "Profile");
				Shows(run, "m_profileItem/m_score: 1 trophies");
			}
		}

		[Fact]
		public void AchievementsAdvanceWithTheirEventsShowAToastAndTheirPage()
		{
			string folder = GameRun.NewDataFolder();
			using (GameRun run = MainMenuTests.MainMenu(folder))
			{
				dynamic achievements = run.Service("FrameworkOverlay.AchievementService");
				// Events are logged only after m_achievementsUpdated turns true.
				Assert.True(run.WaitUntil(() => (bool)achievements.m_achievementsUpdated));
				// One PuzzleComplete unlocks achievement 0, whose toast appears, and moves
				// achievement 1 on by one step.
				achievements.LogEvent("PuzzleComplete");
				Shows(run, "ToastAchievement(Clone)/m_headerText: First picture");

				Open(run, "Achievements");
				Shows(run, "m_totalText: 1/2 achievements unlocked");
				string screen = run.Execute("show");
				// Achievement 1 takes five events (three give 60% in the next test), so one event
				// is 1 / 5 = 20%.
				Assert.Contains("TelmeLor1/m_progress: 20%", screen);
				Assert.Contains("m_currentText: 10 AP in the bank", screen);
				Assert.DoesNotContain("TelmeLor0/m_lockedObject", screen);
				Assert.Contains("TelmeLor1/m_lockedObject", screen);

				Assert.True(run.Press("AchievementItemView@TelmeLor1.OnPressed"));
				Shows(run, "m_achievementItem/m_name: Collector");
				Assert.True(run.Press("InputService.OnBackPressed"));
				Shows(run, "/m_achievementsPageView");

				// 7 AP at the server's 0.5 give 3 whole credits, for which only 6 AP are taken
				Assert.True(run.Press("CurrencyConversionPanel.OnSliderValueChanged 7"));
				Assert.True(run.Press("CurrencyConversionPanel.OnConvertPressed"));
				Assert.True(run.Press("PopupYesNoView.OnConfirmPressed"));
				dynamic bank = run.Service("CoreFramework.BankService");
				// The bank's 10 AP, less the 6 taken, leaves 4.
				Assert.True(run.WaitUntil(() => (int)bank.GetBalance("credits") == 3 && (int)bank.GetBalance("AP") == 4));
			}

			// A new run on the same folder finds the unlock and the single step of progress saved.
			using (GameRun run = MainMenuTests.MainMenu(folder, firstStart: false))
			{
				dynamic achievements = run.Service("FrameworkOverlay.AchievementService");
				Assert.True(run.WaitUntil(() => (bool)achievements.m_achievementsUpdated));
				Assert.True((bool)achievements.IsAchievementUnlocked(0));
				Assert.Equal(1, (int)achievements.GetAchievementProgress(1));
			}
		}

		[Fact]
		public void AchievementProgressCountsRepetitionsUpToItsCount()
		{
			using (GameRun run = MainMenuTests.MainMenu(GameRun.NewDataFolder()))
			{
				dynamic achievements = run.Service("FrameworkOverlay.AchievementService");
				Assert.True(run.WaitUntil(() => (bool)achievements.m_achievementsUpdated));

				achievements.LogEvent("PuzzleComplete", 3);
				// Three events in one call count as three steps: 3 of 5 is 60%, and the
				// achievement stays locked.
				Assert.Equal(60.0f, (float)achievements.GetAchievementProgressPercentage(1));
				Assert.False((bool)achievements.IsAchievementUnlocked(1));

				// 12 is more than the 5 that the achievement counts, so progress stops at 5 and
				// the achievement unlocks.
				achievements.LogEventWithProgress("PuzzleComplete", 12);
				Assert.Equal(5, (int)achievements.GetAchievementProgress(1));
				Assert.True((bool)achievements.IsAchievementUnlocked(1));
				Assert.Equal(60, (int)run.Service("CoreFramework.BankService").GetBalance("AP"));
			}
		}

		private static GameRun Overlay()
		{
			GameRun run = MainMenuTests.MainMenu(GameRun.NewDataFolder());
			// Opens the overlay from the main menu; its games page counts as ready once
			// PicrossPark is listed.
			Assert.True(run.Press("MainMenuView.OnOverlayPressed"));
			Shows(run, "m_gamesHolder/PicrossPark");
			return run;
		}

		// Waits until the text is on screen and the page behind it is ready (its loading done)
		private static void Shows(GameRun run, string text)
		{
			Assert.True(run.WaitUntil(() => run.Execute("show").Contains(text)));
			run.Wait(1.0f);
		}

		private static void Open(GameRun run, string page)
		{
			// The page change is requested straight after the overlay opens, with no wait between
			// the two presses.
			Assert.True(run.Press("MainMenuView.OnOverlayPressed"));
			Assert.True(run.Press("OverlayLocalDirector.RequestPageChange " + page));
		}

		// The PlayFab stand-in's hook: the logged-in account gets a friend, as the server's friend functions would give
		private static void AddFriend(GameRun run, string friendID, params string[] tags)
		{
			// Invoked through reflection on the static method with a null target. The tags reach
			// it as a single string array: an empty one adds a plain friend, and "request" adds a
			// pending request.
			run.Type("PlayFab.PlayFabStandIn").GetMethod("AddFriend").Invoke(null, new object[] { friendID, tags });
		}
	}
}
