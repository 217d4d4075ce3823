/*
 * Drives the friends page. It wires the view's events to FriendsService calls and reloads the
 * friend list and request count through Reset after each change. Reset does not force a refresh,
 * but successful friend actions mark the service dirty, so the reload fetches again. Request
 * handling always acts on the first pending request, and popups report results to the player.
 */
using System;
using System.Collections.Generic;
using CoreFramework;
using UnityEngine;

namespace FrameworkOverlay
{
	public sealed class FriendsPageController : PageController
	{
		private const string k_stateFacebook = "facebook";
		private const string k_stateRegular  = "regular";

		private const string k_shareTitle = "CodeShareTitle";
		private const string k_shareBody  = "CodeShareBodyWithURL";

		private LoginService        m_loginService;
		private FacebookService     m_facebookService;
		private LocalisationService m_localisationService;
		private FriendsService      m_friendsService;

		private List<ProfileData> m_requests = new List<ProfileData>();

		private FriendsPageView m_friendsPageView;

		private SettingsService m_settingsService;
		private bool            m_facebookInvitesEnabled = true;

		public FriendsPageController(LocalDirector localDirector, PageView pageView) : base(localDirector, pageView)
		{
			m_friendsPageView = pageView as FriendsPageView;
		}

		/// <summary>
		/// The view is given the player's own PlayFab ID as the friend code to display before its
		/// events are subscribed.
		/// </summary>
		protected override void InitialiseInternal(Action callback)
		{
			m_loginService        = GlobalDirector.Service<LoginService>();
			m_facebookService     = GlobalDirector.Service<FacebookService>();
			m_localisationService = GlobalDirector.Service<LocalisationService>();
			m_friendsService      = GlobalDirector.Service<FriendsService>();
			m_settingsService     = GlobalDirector.Service<SettingsService>();
			if (m_settingsService != null)
			{
				m_facebookInvitesEnabled = m_settingsService.m_facebookInvitesEnabled;
			}

			m_friendsPageView.Initialise(m_loginService.m_playFabID);
			m_friendsPageView.OnInviteFriends  += OnInviteFriends;
			m_friendsPageView.OnFriendAdded    += OnAddFriend;
			m_friendsPageView.OnFriendSelected += OnFriendSelected;
			m_friendsPageView.OnShareCode      += OnShareCode;
			m_friendsPageView.OnRequestSelected += OnRequestPressed;
			
			callback.SafeInvoke();
		}

		protected override void RefreshInternal(Action callback)
		{
			// The Facebook state is used only when the setting allows Facebook invites and the
			// player is logged in through Facebook.
			string state = m_facebookInvitesEnabled && m_loginService.IsFacebookLogin() ? k_stateFacebook : k_stateRegular;
			m_friendsPageView.SetState(state);
			// Input stays disabled until Reset has delivered the friend data, which then
			// re-enables it.
			m_friendsPageView.SetInteractable(false);
			m_friendsPageView.SetInputText(string.Empty);
			m_friendsPageView.OnCloseFriendCodePressed();

			Reset(() => { m_friendsPageView.SetInteractable(true); callback.SafeInvoke(); } );
		}

		protected override void OnBackButtonPressed()
		{
			m_friendsPageView.OnCloseFriendCodePressed();
		}

		public void OnAddFriend(string friendID)
		{
			m_overlayDirector.ShowLoading(this, true);
			// The input is cleared and the code panel closed on both success and failure. On
			// success, the popup waits for the reload so the list already shows the new entry.
			m_friendsService.AddFriend(friendID, (success) =>
			{
				m_friendsPageView.SetInputText(string.Empty);
				m_friendsPageView.OnCloseFriendCodePressed();
				if (success)
				{
					Reset(() =>
					{
						m_overlayDirector.HideLoading(this, true);
						string bodyText = m_localisationService.GetFrameworkText("AddFriendSuccessFormat");
						PopupView popupView = m_popupService.QueuePopup(PopupIdentifiers.k_popupInfo);
						popupView.SetHeaderText(m_localisationService.GetFrameworkText("AddedFriendHeader"));
						popupView.SetBodyText(bodyText, friendID);
					});
				}
				else
				{
					m_overlayDirector.HideLoading(this, true);
					string bodyText = m_localisationService.GetFrameworkText("AddFriendFailedFormat");
					PopupView popupView = m_popupService.QueuePopup(PopupIdentifiers.k_popupInfo);
					popupView.SetHeaderText(m_localisationService.GetFrameworkText("ErrorHeader"));
					popupView.SetBodyText(bodyText, friendID);
				}
			});
		}

		/// <summary>
		/// Stores the request list so the request popups can read its first entry. The view gets
		/// only the count plus the friend profiles.
		/// </summary>
		private void Reset(Action callback = null)
		{
			m_friendsService.RetrieveFriendsProfile((profiles, requests) =>
			{
				m_requests = requests;
				m_friendsPageView.RefreshRequests(m_requests.Count);
				m_friendsPageView.RefreshFriends(profiles);
				callback.SafeInvoke();
			});
		}

		private void OnFriendSelected(ProfileData profileData)
		{
			m_overlayDirector.RequestPageChange(PageType.FriendProfile, profileData);
		}

		private void OnInviteFriends()
		{
			m_facebookService.InviteFriends();
		}

		/// <summary>
		/// The share text combines the spaced friend code with the game's share URL, and the
		/// subject uses the game name.
		/// </summary>
		private void OnShareCode()
		{
			string code = m_friendsPageView.FormatFriendCode(m_loginService.m_playFabID);
			GameData gameData = GameSettings.Instance().GetGameData();
			string subject = k_shareTitle.LocaliseFramework(gameData.m_name);
			string url = GameSettings.Instance().GetShareURL();
			string text = k_shareBody.LocaliseFramework(code, url);
			new NativeShare().SetSubject(subject).SetText(text).Share();
		}

		/// <summary>
		/// Reads the first request only, so the popup names one requester even when several are
		/// waiting.
		/// </summary>
		private void OnRequestPressed()
		{
			string name = m_requests.GetFirst().GetDisplayName();

			string bodyText = m_localisationService.GetFrameworkText("RequestBodyFormat");
			PopupYesNoView popupYesNoView = m_popupService.QueuePopup(PopupIdentifiers.k_popupQuestion) as PopupYesNoView; 
			popupYesNoView.SetHeaderText(m_localisationService.GetFrameworkText("RequestHeader"));
			popupYesNoView.SetBodyText(bodyText, name);
			popupYesNoView.OnPopupDecided += (accepted) =>
			{
				if (accepted)
				{
					OnFriendRequestAccepted();
				}
				else
				{
					OnFriendRequestRefused();
				}
			};
		}

		private void OnFriendRequestAccepted()
		{
			m_overlayDirector.ShowLoading(this, true);
			m_friendsService.AcceptFriend(m_requests.GetFirst().m_playfabID, (success) =>
			{
				if (success)
				{
					Reset(() =>
					{
						m_overlayDirector.HideLoading(this, true);
					});
				}
				else
				{
					m_overlayDirector.HideLoading(this, true);
				}
			});
		}

		/// <summary>
		/// Refusing asks for a second confirmation before calling RefuseFriend. On success it
		/// requests the Friends page again instead of calling Reset.
		/// </summary>
		private void OnFriendRequestRefused()
		{
			PopupYesNoView popupYesNoView = m_popupService.QueuePopup(PopupIdentifiers.k_popupQuestion) as PopupYesNoView;
			popupYesNoView.SetHeaderText(m_localisationService.GetFrameworkText("RemoveFriendHeader"));
			string bodyText = m_localisationService.GetFrameworkText("RemoveFriendBodyFormat");
			popupYesNoView.SetBodyText(bodyText, m_requests.GetFirst().GetDisplayName());
			popupYesNoView.OnPopupConfirmed += () =>
			{
				m_overlayDirector.ShowLoading(this, true);
				m_friendsService.RefuseFriend(m_requests.GetFirst().m_playfabID, (success) =>
				{
					m_overlayDirector.HideLoading(this, true);
					if (success)
					{
						m_overlayDirector.RequestPageChange(PageType.Friends);
					}
				});
			};
		}
	}
}
