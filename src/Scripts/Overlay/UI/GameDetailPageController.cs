/*
 * Drives the game detail page: it holds the GameData handed in through SetPageData, fills the view
 * on refresh and answers the view's store and friend events. InitialiseInternal fetches the
 * metrics and friends services and subscribes to the view, so it must run before RefreshInternal
 * or the store handler. A refresh shows the game and decides whether the store button appears. It
 * completes only after the friends service returns profiles, which the view narrows to friends who
 * play this game. Back returns to the games list, and a friend card opens that friend's profile.
 */
using System;

using UnityEngine;

using CoreFramework;
using CoreFramework.UI;

namespace FrameworkOverlay
{
    public sealed class GameDetailPageController : PageController
    {
        // Members
        private GameDetailPageView m_gameDetailPageView;
        private FriendsService m_friendsService;
        private MetricsService m_metricsService;
        private GameData m_gameData;

        public GameDetailPageController(LocalDirector localDirector, PageView pageView)
            : base(localDirector, pageView)
        {
            // Stays null if the view passed in is another PageView type.
            m_gameDetailPageView = pageView as GameDetailPageView;
        }

        public override void SetPageData(object data)
        {
            // Null is accepted and clears the game; any other type is logged and leaves the
            // previous game in place.
            if (data == null || data is GameData)
            {
                m_gameData = data as GameData;
            }
            else
            {
                Debug.LogError("The data passed should be GameData.");
            }
        }

        protected override void InitialiseInternal(Action callback)
        {
            m_metricsService = GlobalDirector.Service<MetricsService>();
            m_friendsService = GlobalDirector.Service<FriendsService>();
            m_gameDetailPageView.OnStorePressed += OnStorePressed;
            m_gameDetailPageView.OnFriendSelected += OnFriendSelected;

            callback.SafeInvoke();
        }

        protected override void RefreshInternal(Action callback)
        {
            m_gameDetailPageView.m_gameItem.Initialise(m_gameData);
            // The store button shows only when the device's store URL is set and the game is not
            // the one currently running.
            var canVisitStore = GetStoreURL(m_gameData) != string.Empty && m_gameData.m_id != GameSettings.Instance().m_gameID;
            m_gameDetailPageView.SetStoreButtonVisible(canVisitStore);

            m_gameDetailPageView.m_gameDescription.SafeText(LocalisationExtension.LocaliseGames(m_gameData.m_description));
            m_gameDetailPageView.m_gameDescriptionScrollRect.normalizedPosition = Vector2.up;

            m_friendsService.RetrieveFriendsProfile((profiles, requests) =>
            {
                m_gameDetailPageView.RefreshFriends(profiles, m_gameData);
                callback.SafeInvoke();
                // Repeated after the friends list is rebuilt, so the description starts at its top
                // once loading ends.
                m_gameDetailPageView.m_gameDescriptionScrollRect.normalizedPosition = Vector2.up;
            });
        }

        protected override void OnBackButtonPressed()
        {
            OverlayLocalDirector.ShowOverlay(PageType.Games);
        }

        private void OnStorePressed(GameData gameData)
        {
            // open the store
            var urlStore = GetStoreURL(gameData);
            if (urlStore != string.Empty)
            {
                m_metricsService.LogEvent(MetricsIdentifiers.k_playerCrossPromoPlay, gameData.m_name);
                Application.OpenURL(urlStore);
            }
        }

        /// <summary>
        /// Kindle devices use the Amazon URL and all others the Google URL; m_urlApple is not
        /// consulted here.
        /// </summary>
        private string GetStoreURL(GameData gameData)
        {
            var urlStore = string.Empty;

            // Which store to use
            if (DeviceUtils.IsKindle())
            {
                urlStore = gameData.m_urlAmazon;
            }
            else
            {
                urlStore = gameData.m_urlGoogle;
            }

            return urlStore;
        }

        private void OnFriendSelected(ProfileData profileData)
        {
            m_overlayDirector.RequestPageChange(PageType.FriendProfile, profileData);
        }
    }
}
