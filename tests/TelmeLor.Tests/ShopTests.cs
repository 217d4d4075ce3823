/*
 * Drives the shop end to end: each test starts a game, moves from the main menu to the Shop scene
 * with Shop, and then buys, cancels or switches tabs while reading the screen dump and the bank
 * balances. Purchases go through purchase and server classes whose static flags the tests set by
 * name. BuyCredits makes the next product purchase paid and its receipt accepted, which raises a
 * zero balance to 100 credits. The other balances in the asserts follow from that: a 15-credit
 * Hints_10 purchase leaves 85 credits and 10 hints. Position reads and moves scene objects found
 * through the host's object list, so that tab snapping can be checked.
 */
using System.Collections;
using System.Linq;
using Xunit;

namespace TelmeLor.Tests
{
	public class ShopTests
	{
		/// <summary>
		/// Path of the shop tutorial popup in the dump; Shop dismisses this popup when skipTutorial
		/// is set.
		/// </summary>
		private const string k_tutorial = "Popups/ShopOpened(Clone)";

		[Fact]
		public void ShopOpensWithItsTutorialAndListsThePowerupsAndTheProducts()
		{
			using (GameRun run = Shop(GameRun.NewDataFolder()))
			{
				string screen = run.Execute("show");
				Assert.Contains(k_tutorial, screen);
				Assert.Contains("m_powerupsHolder/Hints_10", screen);
				Assert.Contains("m_powerupsHolder/Hints_100", screen);
				Assert.Contains("m_iapHolder/credits_500/m_name: 500 credits", screen);
				Assert.Contains("m_iapHolder/credits_500/m_description: A bag of credits", screen);
				Assert.Contains("m_iapHolder/credits_500/m_cost: $4.99", screen);
				// Any exception logged while the shop loads fails the test, even when the screen
				// looks right.
				Assert.DoesNotContain("[Exception]", run.Log);
			}
		}

		[Fact]
		public void ProductsAreListedWhenTheServerCannotGiveTheirCosts()
		{
			using (GameRun run = new GameRun(GameRun.NewDataFolder()))
			{
				StartupTests.AnswerLegalPopups(run);
				Assert.True(run.WaitUntil(() => run.Log.Contains("StartDone")));
				// The server is made unreachable after the start finishes and stays that way until
				// the catalog error is logged.
				run.SetStatic("PlayFab.PlayFabStandIn", "Reachable", false);
				Assert.True(run.WaitUntil(() => run.Log.Contains("Error requesting IAP catalog")));
				run.SetStatic("PlayFab.PlayFabStandIn", "Reachable", true);
				Assert.True(run.WaitUntil(() => run.ActiveScene == "MainMenu"));
				Assert.True(run.Press("SceneChangeButton.OnSceneChangeTapped"));
				// The cost is waited for rather than checked at once; the product is listed with
				// its cost when the shop opens after the failed request.
				Assert.True(run.WaitUntil(() => run.Execute("show").Contains("m_iapHolder/credits_500/m_cost: $4.99")));
			}
		}

		[Fact]
		public void BuyingAPowerupAsksToConfirmThenSpendsTheCreditsAndGivesTheHints()
		{
			using (GameRun run = Shop(GameRun.NewDataFolder(), true))
			{
				BuyCredits(run);
				Assert.True(run.Press("PurchasableView@Hints_10.OnTapped"));
				Assert.True(run.WaitUntil(() => run.Execute("show").Contains("m_bodyText: Buy hints for 15 credits?")));
				Assert.True(run.Press("PopupYesNoView.OnConfirmPressed"));

				// BuyCredits leaves 100 credits, and the 15-credit hints bring that down to 85
				// while adding 10 hints.
				Assert.Equal(85, Balance(run, "credits"));
				Assert.Equal(10, Balance(run, "Hint"));
				Assert.Contains("Attribution event: ShopBought_Powerups", run.Log);
				Assert.Contains("NewResourceEvent(Sink, credits, 15, Purchase, Powerups)", run.Log);
				Assert.Contains("NewResourceEvent(Source, Hint, 10, Purchase, Powerups)", run.Log);
			}
		}

		[Fact]
		public void BuyingAProductFailsUnpaidAndSaysNothingWasCharged()
		{
			using (GameRun run = Shop(GameRun.NewDataFolder(), true))
			{
				Assert.True(run.Press("IAPView@credits_100.OnTapped"));
				Assert.True(run.WaitUntil(() => run.Execute("show").Contains("m_bodyText: The purchase did not go through. You have not been charged.")));
				Assert.Equal(0, Balance(run, "credits"));
			}
		}

		[Fact]
		public void TabsSnapTheListAndBackLeavesForTheExitScene()
		{
			using (GameRun run = Shop(GameRun.NewDataFolder(), true, snapToPowerups: true))
			{
				// With snapping on, the list opens so that the Powerups section is at the top: the
				// content's offset is the negative of that section's position.
				Assert.Equal(Position(run, "Powerups"), -Position(run, "m_Content"));
				// Moving the section to -1500 lets the tab presses show the offset that follows
				// from it: 0 for the credits tab and 1500 for the powerups tab.
				Position(run, "Powerups", -1500.0f);
				Assert.True(run.Press("ShopView.OnCreditsTapped"));
				Assert.Equal(0.0f, Position(run, "m_Content"));
				Assert.True(run.Press("ShopView.OnPowerupsTapped"));
				Assert.Equal(1500.0f, Position(run, "m_Content"));
				// The snap flag is cleared once it has been used, so a later visit to the shop
				// opens unsnapped.
				Assert.False((bool)run.GetStatic("TelmeLor.ShopLocalDirector", "s_snapToPowerups"));

				run.Service("CoreFramework.InputService").OnBackPressed();
				Assert.True(run.WaitUntil(() => run.ActiveScene == "Theme"));
				// Back goes to the exit scene set in Shop, and the exit scene is then set back to
				// MainMenu.
				Assert.Equal("MainMenu", run.GetStatic("TelmeLor.ShopLocalDirector", "s_exitSceneID"));
				Assert.DoesNotContain("[Exception]", run.Log);
			}
		}

		[Fact]
		public void PowerupsNeedTheWholeCostAndACancelledPurchaseChangesNothing()
		{
			using (GameRun run = Shop(GameRun.NewDataFolder(), true))
			{
				// The console command cannot reach the bank, so the balance stays 0 and the
				// 15-credit hints must be refused.
				Assert.Equal("no active BankService", run.Execute("call BankService.Deposit credits 15"));
				Assert.True(run.Press("PurchasableView@Hints_10.OnTapped"));
				Assert.True(run.WaitUntil(() => run.Execute("show").Contains("m_bodyText: You need 15 credits for this.")));
				Assert.True(run.Press("PopupYesNoView.OnConfirmPressed"));

				BuyCredits(run);
				Assert.True(run.Press("PurchasableView@Hints_100.OnTapped"));
				// Cancelling the confirmation leaves the 100 credits and the zero hints unchanged.
				Assert.True(run.Press("PopupYesNoView.OnCancelPressed"));
				Assert.Equal(100, Balance(run, "credits"));
				Assert.Equal(0, Balance(run, "Hint"));

				Assert.True(run.Press("PurchasableView@Hints_10.OnTapped"));
				Assert.True(run.Press("PopupYesNoView.OnConfirmPressed"));
				Assert.True(run.Press("PurchasableView@Hints_100.OnTapped"));
				// After buying the 10 hints, 85 credits are short of the 100 needed, and the
				// balance stays at 85.
				Assert.True(run.WaitUntil(() => run.Execute("show").Contains("m_bodyText: You need 100 credits for this.")));
				Assert.Equal(85, Balance(run, "credits"));
			}
		}

		[Fact]
		public void TheShopTutorialShowsOnlyTheFirstTimeAndHoldsTheShopUntilDismissed()
		{
			string folder = GameRun.NewDataFolder();
			using (GameRun run = Shop(folder))
			{
				Assert.True(run.Press("PurchasableView@Hints_10.OnTapped"));
				run.Wait(1.0f);
				// While the tutorial is up, tapping a powerup brings up no not-enough-credits
				// popup.
				Assert.DoesNotContain("Not enough credits", run.Execute("show"));
				Assert.True(run.Press("PopupView.OnConfirmPressed"));
				run.Wait(1.0f);
			}
			// The second run reuses the same folder as a later start, so the tutorial counts as
			// already seen.
			using (GameRun run = Shop(folder, firstStart: false))
			{
				Assert.DoesNotContain(k_tutorial, run.Execute("show"));
				Assert.True(run.Press("PurchasableView@Hints_10.OnTapped"));
				Assert.True(run.WaitUntil(() => run.Execute("show").Contains("m_headerText: Not enough credits")));
			}
		}

		/// <summary>A started game switched to the Shop scene by the main menu's SceneChangeButton.</summary>
		private static GameRun Shop(string folder, bool skipTutorial = false, bool firstStart = true, bool snapToPowerups = false)
		{
			// The statics are set before the scene change so that they are in place when the Shop
			// scene opens.
			GameRun run = MainMenuTests.MainMenu(folder, firstStart);
			run.SetStatic("TelmeLor.ShopLocalDirector", "s_snapToPowerups", snapToPowerups);
			if (snapToPowerups)
			{
				run.SetStatic("TelmeLor.ShopLocalDirector", "s_exitSceneID", "Theme");
			}
			Assert.True(run.Press("SceneChangeButton.OnSceneChangeTapped"));
			// The credits_100 product appearing in the dump marks the shop as loaded.
			Assert.True(run.WaitUntil(() => run.Execute("show").Contains("m_iapHolder/credits_100")));
			if (skipTutorial)
			{
				Assert.True(run.Press("PopupView.OnConfirmPressed"));
				run.Wait(1.0f);
			}
			return run;
		}

		private static void BuyCredits(GameRun run)
		{
			// Both flags are set before the tap, so that the purchase is paid and its receipt is
			// accepted.
			run.SetStatic("UnityEngine.Purchasing.UnityIAPStandIn", "NextPurchasePaid", true);
			run.SetStatic("PlayFab.PlayFabStandIn", "ReceiptsAccepted", true);
			Assert.True(run.Press("IAPView@credits_100.OnTapped"));
			Assert.True(run.WaitUntil(() => run.Execute("show").Contains("m_bodyText: Your credits have been added.")));
			Assert.True(run.Press("PopupYesNoView.OnConfirmPressed"));
		}

		private static int Balance(GameRun run, string currency)
		{
			return run.Service("CoreFramework.BankService").GetBalance(currency);
		}

		/// <summary>The vertical position of the named object in its parent, set first when a value is given.</summary>
		private static float Position(GameRun run, string name, float? y = null)
		{
			// GetStatic returns the host's object list; the last object with the given name is
			// taken, so a later instance wins over an earlier one of the same name.
			dynamic transform = ((IEnumerable)run.GetStatic("UnityEngine.Host", "Objects")).Cast<dynamic>().Last(o => o.name == name).transform;
			if (y.HasValue)
			{
				// localPosition hands back a Vector3 copy, so the changed copy has to be written
				// back.
				dynamic position = transform.localPosition;
				position.y = y.Value;
				transform.localPosition = position;
			}
			return transform.localPosition.y;
		}
	}
}
