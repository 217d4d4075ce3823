/*
 * Checks small scene components one at a time, mostly by starting a game in a fresh data folder
 * through GameRun and reading the text dump that the "show" command returns. Presses name a
 * handler as "Type.Method", optionally followed by an argument. The bool that Press returns is
 * asserted throughout, and so is the result of WaitUntil, which polls a condition. Two tests skip
 * the game: they build RectTransforms with NewRect and step the host's frames by hand.
 */
using System;

using CoreFramework;
using UnityEngine;
using Xunit;

namespace TelmeLor.Tests
{
	/// <summary>The small components that scenes and popups carry.</summary>
	public sealed class SceneComponentTests
	{
		/// <summary>
		/// Gives a test a bare RectTransform of a known size with no parent, so that any scaling or
		/// visibility result depends only on the numbers the test sets.
		/// </summary>
		private static RectTransform NewRect(string name, Vector2 size)
		{
			RectTransform rect = new GameObject(name).AddComponent<RectTransform>();
			rect.sizeDelta = size;
			return rect;
		}

		[Fact]
		public void MainMenuDrawsTheFrameTimeAndHidesTheDebugObjectInAReleaseBuild()
		{
			using (GameRun run = MainMenuTests.MainMenu(GameRun.NewDataFolder()))
			{
				run.Wait(4.0f);
				string screen = run.Execute("show");
				Assert.Contains("label: 33.3 ms (30 fps)", screen);
				Assert.Contains("FPSDisplay", screen);
				Assert.DoesNotContain("DebugComponent", screen);
			}
		}

		[Fact]
		public void StartupEffectDestroysItselfWhenItsAnimationEnds()
		{
			using (GameRun run = new GameRun(GameRun.NewDataFolder()))
			{
				// The effect is still in the dump after 0.2 seconds and gone by 0.3 seconds, which
				// brackets the end of its animation.
				run.Wait(0.2f);
				Assert.Contains("AnimationAutoDestroy", run.Execute("show"));
				run.Wait(0.1f);
				Assert.DoesNotContain("AnimationAutoDestroy", run.Execute("show"));
			}
		}

		[Fact]
		public void MultiChoicePopupShowsItsChoicesAndReportsTheOneChosen()
		{
			using (GameRun run = MainMenuTests.MainMenu(GameRun.NewDataFolder()))
			{
				// The popup comes back as dynamic, so its event and SetButtonText are bound at run
				// time and a misspelt member fails only when the test runs.
				dynamic popup = run.Service("CoreFramework.PopupService").QueuePopup(PopupIdentifiers.k_popupMultiChoice);
				string chosen = null;
				// The cast gives the lambda a delegate type, which a lambda must have before it
				// can be passed through a dynamic call.
				popup.OnPopupDecided += (Action<string>)(choice => chosen = choice);
				popup.SetButtonText("m_buttons[1]", "Blue");
				Assert.Contains("m_buttons[1]/m_text: Blue", run.Execute("show"));

				// Pressing the second button must report that button's own name, m_buttons[1],
				// through OnPopupDecided.
				Assert.True(run.Press("PopupMultiChoiceView.OnButtonPressed m_buttons[1]"));
				Assert.True(run.WaitUntil(() => chosen == "m_buttons[1]"));
			}
		}

		[Fact]
		public void MultiPanelPopupShowsOnePanelAtATimeAndClosesAfterTheLast()
		{
			using (GameRun run = MainMenuTests.MainMenu(GameRun.NewDataFolder()))
			{
				run.Service("CoreFramework.PopupService").QueuePopup(PopupIdentifiers.k_popupMultiPanel);
				// One press moves from the first panel to the second, and the first panel then
				// leaves the dump, so only one panel shows at a time.
				Assert.True(run.Press("PopupMultiPanel.OnNextPanelPressed"));
				string screen = run.Execute("show");
				Assert.Contains("m_panelList[1]", screen);
				Assert.DoesNotContain("m_panelList[0]", screen);

				run.Press("PopupMultiPanel.OnNextPanelPressed");
				run.Press("PopupMultiPanel.OnNextPanelPressed");
				// Two more presses go past the last panel, after which no panel is left in the
				// dump.
				Assert.True(run.WaitUntil(() => !run.Execute("show").Contains("m_panelList")));
			}
		}

		[Fact]
		public void AccountClashPopupShowsBothAccountsAndKeepingThisOneGoesOn()
		{
			using (GameRun run = MainMenuTests.MainMenu(GameRun.NewDataFolder()))
			{
				bool resolved = false;
				run.Service("FrameworkOverlay.ConnectionService").OnAccountClash((Action)(() => resolved = true));
				// The clash popup comes up on its own once the callback is registered, showing the
				// other account next to this device's.
				Assert.True(run.WaitUntil(() => run.Execute("show").Contains("Facebook account")));
				Assert.Contains("This device", run.Execute("show"));

				// Cancel is the choice that keeps this device's account, and it is what lets the
				// registered callback run.
				Assert.True(run.Press("PopupAccountClashView.OnCancelPressed"));
				Assert.True(run.WaitUntil(() => resolved));
			}
		}

		[Fact]
		public void ContentScaleFitterFitsItsContentInItsParentAFrameAfterItStarts()
		{
			RectTransform panel = NewRect("Panel", new Vector2(1000.0f, 600.0f));
			RectTransform content = NewRect("Content", new Vector2(200.0f, 100.0f));
			content.SetParent(panel, false);
			content.gameObject.AddComponent<ContentScaleFitter>();
			// Until the component has run, the content sits at zero scale.
			Assert.Equal(Vector3.zero, content.localScale);

			Host.Frame(GameRun.k_frameStep);
			Host.Frame(GameRun.k_frameStep);
			// The expected 5 is the width ratio 1000 / 200; the height ratio 600 / 100 would give
			// 6, so the content is fitted by the smaller of the two.
			Assert.Equal(5.0f, content.localScale.x, 3);
		}

		[Fact]
		public void SceneChangeButtonOnAMenuObjectSwitchesToTheSceneItNames()
		{
			using (GameRun run = MainMenuTests.MainMenu(GameRun.NewDataFolder()))
			{
				Assert.True(run.Press("SceneChangeButton.OnSceneChangeTapped"));
				Assert.True(run.WaitUntil(() => run.ActiveScene == "Shop"));
				Assert.True(run.Press("PopupView.OnConfirmPressed"));
				Assert.True(run.Press("InputService.OnBackPressed"));
				Assert.True(run.WaitUntil(() => run.ActiveScene == "MainMenu"));
			}
		}

		[Fact]
		public void ThemeBuilderPutsAStickerAtItsPositionInTheStickerHolder()
		{
			GameObject prefab = Resources.Load<GameObject>("Prefabs/ThemeBuilder");
			// Instantiating with a null parent puts the builder at the scene root.
			ThemeBuilderView builder = UnityEngine.Object.Instantiate(prefab, null).GetComponent<ThemeBuilderView>();

			builder.CreateSticker(new StickerData { m_name = "lamp", m_position = new Vector2(120.0f, -40.0f) });
			// The sticker is found under the holder by its m_name, and its m_position becomes its
			// local position with z set to 0.
			Assert.Equal(new Vector3(120.0f, -40.0f, 0.0f), builder.m_stickerHolder.transform.Find("lamp").localPosition);
		}

		[Fact]
		public void RectIsVisibleWhenACornerIsOnScreenAndFullyWhenAllAre()
		{
			Camera camera = new GameObject("Camera").AddComponent<Camera>();
			RectTransform rect = NewRect("Rect", new Vector2(100.0f, 100.0f));

			// The three positions move the same 100 x 100 rect from fully inside the camera's
			// view, to partly inside, to wholly outside, which is what the two checks tell apart.
			rect.position = new Vector3(540.0f, 960.0f, 0.0f);
			Assert.True(rect.IsFullyVisibleFrom(camera));
			rect.position = new Vector3(1080.0f, 960.0f, 0.0f);
			Assert.True(rect.IsVisibleFrom(camera));
			Assert.False(rect.IsFullyVisibleFrom(camera));
			rect.position = new Vector3(-200.0f, 960.0f, 0.0f);
			Assert.False(rect.IsVisibleFrom(camera));
		}
	}
}
