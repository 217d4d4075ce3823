/*
 * Popup that unlocks one puzzle, either by watching a rewarded ad or by paying a fixed credit
 * cost. Show records the puzzle index and fills in the texts. Both unlock paths hide the popup and
 * raise OnPuzzleUnlocked with that index. When the player cannot afford the cost, a question popup
 * offers to open the credits menu instead.
 */
using System;
using CoreFramework;
using FrameworkOverlay;
using LinkPix;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TelmeLor
{
	public sealed class UnlockPuzzlePopupView : SceneView
	{
		private const int k_puzzleCost = 5;

		[SerializeField] public Button m_watchButton;
		[SerializeField] public CreditsMenuView m_creditsMenuView;
		[SerializeField] public TextMeshProUGUI m_unlockTextBody;
		[SerializeField] public TextMeshProUGUI m_buyButtonText;

		public event Action<int> OnPuzzleUnlocked;

		private int m_puzzleIndex;
		private bool m_watching;

		public void Show(int puzzleIndex)
		{
			m_puzzleIndex = puzzleIndex;
			gameObject.SafeSetActive(true);

			LocalisationService loc = GlobalDirector.Service<LocalisationService>();
			BankService bank = GlobalDirector.Service<BankService>();
			AdService ad = GlobalDirector.Service<AdService>();

			// The watch button is clickable only if rewarded ads report ready when the popup
			// opens; it is not refreshed afterwards.
			m_watchButton.interactable = ad.AreRewardedAdsReady();

			// The cost text reads as 5 followed by the localised credits word; the balance text
			// uses the same form.
			string creditsCostText = $"{k_puzzleCost} {loc.GetGameText("CreditsText")}";
			string creditsBalanceText = $"{bank.GetBalance("credits")} {loc.GetGameText("CreditsText")}";

			m_unlockTextBody.text = string.Format(loc.GetGameText("UnlockPuzzleBody"), creditsCostText, creditsBalanceText);
			m_buyButtonText.text = string.Format(loc.GetGameText("UnlockPuzzleButton"), creditsCostText);
		}

		public void OnExitTapped()
		{
			gameObject.SafeSetActive(false);
		}

		public void OnWatchVideoTapped()
		{
			AdService ad = GlobalDirector.Service<AdService>();
			// m_watching ignores repeat taps until OnWatched clears it.
			if (!m_watching)
			{
				m_watching = true;
				GlobalDirector.Service<AudioService>().PlaySFX(AudioIdentifiers.k_buttonPressed);
				ad.ShowRewardedAd(OnWatched);
			}
		}

		public void OnBuyTapped()
		{
			GlobalDirector.Service<AudioService>().PlaySFX(AudioIdentifiers.k_buttonPressed);

			BankService bank = GlobalDirector.Service<BankService>();
			PopupService popupService = GlobalDirector.Service<PopupService>();
			LocalisationService loc = GlobalDirector.Service<LocalisationService>();

			if (bank.CanAfford("credits", k_puzzleCost))
			{
				ShowConfirmPopup(k_puzzleCost,
					() =>
					{
						// Runs only after the player confirms. m_puzzleIndex is read at that
						// moment, so a later Show before the decision changes the reported index.
						bank.Withdraw("credits", k_puzzleCost);
						gameObject.SafeSetActive(false);
						OnPuzzleUnlocked.SafeInvoke(m_puzzleIndex);
					},
					() => { }
				);
			}
			else
			{
				// Not enough credits: a yes/no popup offers the credits menu, and declining does
				// nothing.
				PopupYesNoView popupView = popupService.QueuePopup(PopupIdentifiers.k_popupGameQuestion, true) as PopupYesNoView;
				popupView.SetHeaderText(loc.GetGameText("GoToCreditsStoreHeader"));
				popupView.SetBodyText(loc.GetGameText("GoToCreditsStoreBody"), bank.GetBalance("credits"));
				popupView.OnPopupDecided += (confirmed) =>
				{
					if (confirmed)
					{
						m_creditsMenuView.gameObject.SafeSetActive(true);
						m_creditsMenuView.UpdateIAPText();
						m_creditsMenuView.UpdateBankText(GlobalDirector.Service<BankService>().GetBalance("credits"));
					}
				};
			}
		}
		
		private void ShowConfirmPopup(int cost, Action callbackConfirmed, Action callbackCancelled = null)
		{
			PopupService popupService = GlobalDirector.Service<PopupService>();
			LocalisationService loc = GlobalDirector.Service<LocalisationService>();
			PopupYesNoView popupView = popupService.QueuePopup(PopupIdentifiers.k_popupGameQuestion, true) as PopupYesNoView;

			popupView.SetHeaderText(loc.GetGameText("ConfirmPuzzlePurchaseHeader"));

			string costText = $"{cost} {loc.GetGameText("CreditsText")}";
			string text = string.Format(loc.GetGameText("ConfirmPuzzlePurchaseBody"), costText);
			popupView.SetBodyText(text);

			popupView.OnPopupDecided += (confirmed) =>
			{
				if (confirmed)
				{
					callbackConfirmed.SafeInvoke();
				}
				else
				{
					// callbackCancelled defaults to null; the buy flow passes an empty action
					// here.
					callbackCancelled.SafeInvoke();
				}
			};
		}

		private void OnWatched(bool success)
		{
			m_watching = false;
			
			// A false result only resets the flag and leaves the popup open.
			if (success)
			{
				gameObject.SafeSetActive(false);
				OnPuzzleUnlocked.SafeInvoke(m_puzzleIndex);
			}
		}
	}
}
