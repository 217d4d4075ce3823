/*
 * Runs the legal consent flow in a fixed order: terms acceptance, then the personalised-ads
 * opt-in, then OnCompleteLegal. The agreed terms version and the opt-in answer are kept in
 * PlayerPrefs, so each popup appears only when the stored value calls for it.
 * OnCompleteInitialisation must run before BeginLegal, because it looks up the popup, localisation
 * and version services that the flow uses.
 */
using System;
using CoreFramework;
using UnityEngine;

namespace FrameworkOverlay
{
	public sealed class LegalService : Service
	{
		const string k_keyCurrentTermsAgreed = "CurrentTermsAgreed";
		const string k_keyAdOptIn = "AdOptIn";
		/// <summary>
		/// Stands for "never agreed", so it is lower than any terms version of 0 or more.
		/// </summary>
		const int k_undefinedVersion = -1;

		PopupService m_popupService;
		LocalisationService m_localisationService;
		VersionControlService m_versionControlService;

		int m_termsVersion = 0;
		bool m_personalisedAds = false;

		public event Action OnCompleteLegal;

		public bool PersonalisedAdsEnabled
		{
			get { return m_personalisedAds; }
		}

		public override void OnCompleteInitialisation()
		{
			m_popupService = GlobalDirector.Service<PopupService>();
			m_localisationService = GlobalDirector.Service<LocalisationService>();
			m_versionControlService = GlobalDirector.Service<VersionControlService>();

			// A missing key and a stored 0 both leave personalised ads off.
			if (PlayerPrefs.HasKey(k_keyAdOptIn) && PlayerPrefs.GetInt(k_keyAdOptIn) == 1)
				m_personalisedAds = true;
		}

		public void BeginLegal()
		{
			// The nesting makes the opt-in check start only after the terms step has called back,
			// and the completion event fire only after both steps.
			CheckTerms(() =>
				{
					CheckAdOptIn(() =>
						{
							OnCompleteLegal.SafeInvoke();
						});
				});
		}

		void CheckTerms(Action callback)
		{
			m_versionControlService.CheckLegalVersion((result) =>
				{
					m_termsVersion = result;
					int currentTermsAgreed = PlayerPrefs.HasKey(k_keyCurrentTermsAgreed) ? PlayerPrefs.GetInt(k_keyCurrentTermsAgreed) : k_undefinedVersion;

					// For example, a stored 2 with server version 3 shows the popup, while a
					// stored 3 skips it. With no stored key the value is -1, so the popup shows
					// even for version 0.
					if (currentTermsAgreed < m_termsVersion)
					{
						// Whether a version was stored before selects the "updated terms" texts
						// instead of the first-time texts.
						SpawnTermsPopup(callback, PlayerPrefs.HasKey(k_keyCurrentTermsAgreed));
					}
					else
					{
						callback.SafeInvoke();
					}
				});
		}

		void CheckAdOptIn(Action callback)
		{
			// Any stored answer skips the question, whether yes or no, and so does having ads
			// turned off.
			if (GameSettings.Instance().AdsEnabled && !PlayerPrefs.HasKey(k_keyAdOptIn))
				SpawnOptInPopup(callback);
			else
				callback.SafeInvoke();
		}

		void SpawnTermsPopup(Action callback, bool termsUpdated = false)
		{
			var termsPopup = m_popupService.QueuePopup(PopupIdentifiers.k_popupPrivacyNotice, true) as PopupPrivacyNoticeView;

			termsPopup.SetHeaderText(m_localisationService.GetFrameworkText(termsUpdated ? "TermsHeaderUpdate" : "TermsHeader"));
			termsPopup.SetBodyText(m_localisationService.GetFrameworkText(termsUpdated ? "TermsBodyUpdate" : "TermsBody"));
			termsPopup.SetConfirmButtonText(m_localisationService.GetFrameworkText("AcceptTermsButton"));

			termsPopup.OnPopupDismissed += (pView) =>
			{
				// The version fetched by CheckTerms is recorded only when the popup is dismissed,
				// so closing the app first means the popup is shown again next time.
				PlayerPrefs.SetInt(k_keyCurrentTermsAgreed, m_termsVersion);
				callback.SafeInvoke();
			};
		}

		void SpawnOptInPopup(Action callback)
		{
			var optPopup = m_popupService.QueuePopup(PopupIdentifiers.k_popupQuestion, true) as PopupYesNoView;
			// With the back button disabled, the popup can only be left through its yes or no
			// button.
			optPopup.DisableBackButton();

			optPopup.SetHeaderText(m_localisationService.GetFrameworkText("OptInHeader"));
			optPopup.SetBodyText(m_localisationService.GetFrameworkText("OptInBody"));
			optPopup.SetConfirmButtonText(m_localisationService.GetFrameworkText("OptInButton"));
			optPopup.SetCancelButtonText(m_localisationService.GetFrameworkText("OptOutButton"));

			optPopup.OnPopupDecided += (accepted) =>
			{
				if (accepted)
				{
					m_personalisedAds = true;
					PlayerPrefs.SetInt(k_keyAdOptIn, 1);
				}
				else
				{
					m_personalisedAds = false;
					PlayerPrefs.SetInt(k_keyAdOptIn, 0);
				}

				callback.SafeInvoke();
			};
		}
	}
}
