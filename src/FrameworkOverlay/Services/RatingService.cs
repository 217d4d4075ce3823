/*
 * Asks for a store rating with a yes/no popup and records the request through
 * PlayerProgressionService, which Requested reads back. The services are fetched in
 * OnCompleteInitialisation, which must run before these members are used.
 */
using CoreFramework;
using UnityEngine;

namespace FrameworkOverlay
{
	/// <summary>
	/// Asks the player, once, to rate the game on its store
	/// </summary>
	public sealed class RatingService : Service
	{
		private const string k_rateHeader = "RateGameHeader";
		private const string k_rateBody = "RateGameBody";

		private PlayerProgressionService m_progressionService;
		private PopupService m_popupService;

		public bool Requested
		{
			get { return m_progressionService.Rated; }
		}

		public override void OnCompleteInitialisation()
		{
			m_progressionService = GlobalDirector.Service<PlayerProgressionService>();
			m_popupService = GlobalDirector.Service<PopupService>();
		}

		public void RequestRating()
		{
			// Recorded before the popup shows, so Requested is true even if the player declines.
			m_progressionService.SetGameRated();

			PopupYesNoView popup = m_popupService.QueuePopup(PopupIdentifiers.k_popupGameQuestion, true) as PopupYesNoView;
			popup.SetLocalisedHeaderText(k_rateHeader);
			popup.SetLocalisedBodyText(k_rateBody);
			// Only a confirm opens the store URL from GameSettings; declining does nothing more.
			popup.OnPopupConfirmed += () => Application.OpenURL(GameSettings.Instance().GetStoreURL());
		}
	}
}
