/*
 * Shows one-time tutorial popups. Each Show method passes an event id to ShowFirstEncounterPopup.
 * That method queues the popup only if the first-encounter service has not recorded the id, and
 * marks the id encountered when the popup is dismissed. It calls back either on dismissal or at
 * once. The game-finished step uses the bool overload to learn whether its popup was actually
 * shown, and only then marks the tutorial done and switches to the shop scene. Dependencies are
 * resolved in OnCompleteInitialisation, so the Show methods must not run before it.
 */
using System;
using FrameworkOverlay;
using CoreFramework;

namespace TelmeLor
{
    public sealed class TutorialService : Service
	{
		private FirstEncounterService m_firstEncounterService;
		private PopupService m_popupService;
		private SceneService m_sceneService;
		private GameProgressService m_gameProgressService;

		public TutorialService()
		{
		}

		/// <summary>
		/// All four services are fetched here. Until this runs, every field is null.
		/// </summary>
		public override void OnCompleteInitialisation()
		{
			m_firstEncounterService = GlobalDirector.Service<FirstEncounterService>();
			m_popupService = GlobalDirector.Service<PopupService>();
			m_sceneService = GlobalDirector.Service<SceneService>();
			m_gameProgressService = GlobalDirector.Service<GameProgressService>();
		}

		// --- External Methods ---

		public bool IsTutorialComplete()
		{
			return m_gameProgressService.TutorialDone;
		}

		public void ShowLevelSelectionOpened(Action callback)
		{
			ShowFirstEncounterPopup(FirstEncountersIdentifiers.k_levelSelectionOpened, callback);
		}

		public void ShowGameStarted(Action callback)
		{
			ShowFirstEncounterPopup(FirstEncountersIdentifiers.k_gameStarted, callback);
		}

		public void ShowWellPlaced(Action callback)
		{
			ShowFirstEncounterPopup(FirstEncountersIdentifiers.k_wellPlacedCard, callback);
		}

		public void ShowWronglyPlaced(Action callback)
		{
			ShowFirstEncounterPopup(FirstEncountersIdentifiers.k_wronglyPlacedCard, callback);
		}

		public void ShowGameFinished(Action callback)
		{
			// The one-parameter lambda can only match the Action<bool> overload. The caller's
			// callback runs before the tutorial is marked done and the scene switches.
			ShowFirstEncounterPopup(FirstEncountersIdentifiers.k_gameFinished, showed =>
			{
				callback.SafeInvoke();
				if (showed)
				{
					m_gameProgressService.SetTutorialCompleted();
					m_sceneService.SwitchToScene(SceneIdentifiers.k_shop, null);
				}
			});
		}

		public void ShowLoseLife(Action callback)
		{
			ShowFirstEncounterPopup(FirstEncountersIdentifiers.k_loseLife, callback);
		}

		public void ShowShopOpened(Action callback)
		{
			ShowFirstEncounterPopup(FirstEncountersIdentifiers.k_shopOpened, callback);
		}

		public void ShowGalleryOpened(Action callback)
		{
			ShowFirstEncounterPopup(FirstEncountersIdentifiers.k_galleryOpened, callback);
		}

		public void ShowCardDetailsOpened(Action callback)
		{
			ShowFirstEncounterPopup(FirstEncountersIdentifiers.k_cardDetailsOpened, callback);
		}

		/// <summary>
		/// There is no first-encounter check here, so the popup is queued on every call. The
		/// callback runs when the popup is dismissed.
		/// </summary>
		public void ShowTutorialPopup(string eventID, Action callback = null)
		{
            var popup = m_popupService.QueuePopup(eventID);
			popup.OnPopupDismissed += (view) =>
			{
				callback.SafeInvoke();
			};
		}

		// --- Internal Methods ---

		private void ShowFirstEncounterPopup(string eventID, Action<bool> callback)
		{
			if (!m_firstEncounterService.IsEncountered(eventID))
			{
				ShowTutorialPopup(eventID, () =>
				{
					// The id is marked only on dismissal. A popup that is never dismissed will
					// show again next time.
					m_firstEncounterService.SetEncountered(eventID);

					callback.SafeInvoke(true);
				});
			}
			else
			{
				callback.SafeInvoke(false);
			}
		}

		/// <summary>
		/// Behaves the same as the bool overload, but the caller cannot tell whether the popup was
		/// shown.
		/// </summary>
		private void ShowFirstEncounterPopup(string eventID, Action callback)
		{
			if (!m_firstEncounterService.IsEncountered(eventID))
			{
				ShowTutorialPopup(eventID, () =>
				{
					m_firstEncounterService.SetEncountered(eventID);

					callback.SafeInvoke();
				});
			}
			else
			{
				callback.SafeInvoke();
			}
		}
	}
}
