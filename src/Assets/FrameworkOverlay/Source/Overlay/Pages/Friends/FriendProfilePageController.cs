/*
 * Drives the profile page shown for another player. During initialisation it looks up the friends,
 * connection, localisation and multiplayer services and subscribes to the view's remove, invite
 * and challenge events. Each handler queues popups, calls a service and toggles the overlay's
 * loading indicator. RefreshProfile fetches fresh data by the current profile's ID and passes it
 * to UpdateProfileData, which decides which controls the view shows. InitialiseInternal must run
 * before any event fires or any refresh happens, because the service fields stay null until then.
 */
using CoreFramework;
using System;

namespace FrameworkOverlay
{
    public sealed class FriendProfilePageController : BaseProfilePageController
    {
        private FriendsService m_friendsService;
        private FriendProfilePageView m_friendProfilePageView;
        private ConnectionService m_connectionService;
        private LocalisationService m_localisationService;
        private MultiplayerService m_multiplayerService;

        public FriendProfilePageController(LocalDirector localDirector,
                                           PageView pageView)
            : base(localDirector, pageView)
        {
            // The cast gives null when the page view is not a FriendProfilePageView, and
            // InitialiseInternal would then fail at the subscriptions, so this controller needs
            // that view type.
            m_friendProfilePageView = pageView as FriendProfilePageView;
        }

        protected override void InitialiseInternal(Action callback)
        {
            // The services are looked up here rather than in the constructor, and every handler
            // and UpdateProfileData depends on them being set.
            m_friendsService = GlobalDirector.Service<FriendsService>();
            m_connectionService = GlobalDirector.Service<ConnectionService>();
            m_localisationService = GlobalDirector.Service<LocalisationService>();
            m_multiplayerService = GlobalDirector.Service<MultiplayerService>();

            m_friendProfilePageView.OnFriendRemoved += OnFriendRemoved;
            m_friendProfilePageView.OnFriendInvited += OnFriendInvited;
            m_friendProfilePageView.OnFriendChallenged += OnFriendChallenged;

            base.InitialiseInternal(callback);
        }

        protected override void OnBackButtonPressed()
        {
            OverlayLocalDirector.ShowOverlay(PageType.Friends, null);
        }

        protected override void RefreshProfile(Action callback = null)
        {
            // The profile is looked up again by m_profileData.m_playfabID, so m_profileData must
            // already hold the profile on show. The callback, which defaults to null, runs only
            // after the view has been updated.
            m_friendsService.RetrieveProfileData(m_profileData.m_playfabID,
                                                 (ProfileData profileData) =>
                                                 {
                                                     UpdateProfileData(profileData);
                                                     callback.SafeInvoke();
                                                 });
        }

        protected override void UpdateProfileData(ProfileData profileData)
        {
            base.UpdateProfileData(profileData);

            m_friendProfilePageView.Initialise(profileData);
            m_friendProfilePageView.RefreshDisplayName();
            // The remove control appears only when m_facebookID equals the empty string, so a
            // profile with a value there gets no remove option.
            m_friendProfilePageView.EnableRemoveFriend(profileData.m_facebookID == string.Empty);

            // Compute invite description
            string inviteDescription = string.Empty;
            GameSettings gameSettings = GameSettings.Instance();
            GameData gameData = gameSettings.GetGameData();

            // Invite needs all three: no pending invite for this ID, a tag-derived state of
            // k_none, and no game entry for the current game's ID. Example: an uninvited friend
            // with state k_none and no entry for gameData.m_id gives showInvite true, a formatted
            // description and a hidden challenge control. If that game entry exists, invite is
            // hidden with an empty description and challenge follows MultiplayerEnabled.
            bool showInvite = !m_friendsService.IsInvited(profileData.m_playfabID)
                              && profileData.m_state == ProfileStates.k_none
                              && !profileData.IsPlaying(gameData.m_id);

            if (showInvite)
            {
                string descriptionFormat = m_localisationService.GetFrameworkText("InviteDescriptionFormat");
                inviteDescription = string.Format(descriptionFormat, gameData.m_name);
                m_friendProfilePageView.EnableChallengeFriend(false);
            }
            else
            {
                m_friendProfilePageView.EnableChallengeFriend(gameSettings.MultiplayerEnabled);
            }

            // This is called on both branches, so an old description is always replaced, and it is
            // cleared when invite is hidden.
            m_friendProfilePageView.EnableInviteFriend(showInvite, inviteDescription);
        }

        /// <summary>
        /// Removal takes two steps: nothing is sent until the player confirms the queued question
        /// popup. The result then queues an info popup, and only on success does dismissing it
        /// navigate back to the friends page.
        /// </summary>
        private void OnFriendRemoved()
        {
            // Queue remove request confirmation
            PopupYesNoView popupView = m_popupService.QueuePopup(PopupIdentifiers.k_popupQuestion) as PopupYesNoView;
            // The as-cast assumes the popup queued for k_popupQuestion is a PopupYesNoView; if it
            // is not, popupView is null here.
            popupView.SetHeaderText(m_localisationService.GetFrameworkText("RemoveFriendHeader"));
            string bodyFormat = m_localisationService.GetFrameworkText("RemoveFriendBodyFormat");
            popupView.SetBodyText(bodyFormat, m_profileData.m_displayName);
            popupView.OnPopupConfirmed += () =>
            {
                // Show loading
                m_overlayDirector.ShowLoading(this);

                // Loading stays shown until the service calls back, and it is hidden before either
                // result popup is queued.
                m_friendsService.RemoveFriend(m_profileData.m_playfabID, (bool success) =>
                {
                    // Hide loading
                    m_overlayDirector.HideLoading(this);

                    if (success)
                    {
                        // Queue success popup
                        PopupView infoView = m_popupService.QueuePopup(PopupIdentifiers.k_popupInfo);
                        infoView.SetHeaderText(m_localisationService.GetFrameworkText("RemovedFriendSuccessHeader"));
                        string successBodyFormat = m_localisationService.GetFrameworkText("RemovedFriendSuccessBodyFormat");
                        infoView.SetBodyText(successBodyFormat, m_profileData.GetDisplayName());

                        // The page change waits until the player dismisses the success popup; on
                        // failure the player stays on this profile.
                        infoView.OnPopupDismissed += (PopupView popup) =>
                        {
                            m_overlayDirector.RequestPageChange(PageType.Friends);
                        };
                    }
                    else
                    {
                        // Queue fail popup
                        PopupView infoView = m_popupService.QueuePopup(PopupIdentifiers.k_popupInfo);
                        infoView.SetHeaderText(m_localisationService.GetFrameworkText("RemovedFriendFailHeader"));
                        string failBodyFormat = m_localisationService.GetFrameworkText("RemovedFriendFailBodyFormat");
                        infoView.SetBodyText(failBodyFormat, m_profileData.GetDisplayName());
                        infoView.SetHeaderText(m_localisationService.GetFrameworkText("RemovedFriendFailHeader"));
                    }
                });
            };
        }

        /// <summary>
        /// The invite is sent only if m_isOnline is true after the connect attempt. Loading is
        /// hidden on every path: after the invite result when online, or at once, with no popup,
        /// when offline.
        /// </summary>
        private void OnFriendInvited()
        {
            m_overlayDirector.ShowLoading(this);
            m_connectionService.RequestConnect(() =>
            {
                if (m_connectionService.m_isOnline)
                {
                    m_friendsService.SendInvite(m_profileData.m_playfabID, (bool success) =>
                    {
                        if (success)
                        {
                            // The invite control is hidden at once, and its description is reset
                            // to the empty default without waiting for a refresh.
                            m_friendProfilePageView.EnableInviteFriend(false);

                            GameData gameData = GameSettings.Instance().GetGameData();

                            // Queue success popup
                            PopupView popupView = m_popupService.QueuePopup(PopupIdentifiers.k_popupInfo);
                            popupView.SetHeaderText(m_localisationService.GetFrameworkText("InvitedFriendSuccessHeader"));
                            string bodyFormat = m_localisationService.GetFrameworkText("InvitedFriendSuccessBodyFormat");
                            popupView.SetBodyText(bodyFormat, gameData.m_name);
                        }
                        else
                        {
                            // Queue fail popup
                            PopupView popupView = m_popupService.QueuePopup(PopupIdentifiers.k_popupInfo);
                            popupView.SetHeaderText(m_localisationService.GetFrameworkText("InvitedFriendFailHeader"));
                            popupView.SetBodyText(m_localisationService.GetFrameworkText("InvitedFriendFailBody"));
                        }

                        m_overlayDirector.HideLoading(this);
                    });
                }
                else
                {
                    m_overlayDirector.HideLoading(this);
                }
            });
        }

        /// <summary>
        /// Unlike invite, loading is hidden as soon as the connect attempt returns, before the
        /// match request. When offline the page stays open with no message.
        /// </summary>
        private void OnFriendChallenged()
        {
            m_overlayDirector.ShowLoading(this);
            m_connectionService.RequestConnect(() =>
            {
                m_overlayDirector.HideLoading(this);
                if (m_connectionService.m_isOnline)
                {
                    // After the match request the whole overlay is exited rather than returning to
                    // the friends page.
                    m_multiplayerService.CreateFriendRealtimeMatchRequest(m_profileData.m_playfabID);

                    // Close this overlay
                    m_overlayDirector.OnExitOverlay();
                }
            });
        }
    }
}
