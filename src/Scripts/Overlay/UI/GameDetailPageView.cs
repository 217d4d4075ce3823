/*
 * Presents the selected game's item, description, store button and friend cards, and turns UI
 * input into events for the page controller. Selecting the game item raises OnStorePressed with
 * its GameData, and tapping a friend card raises OnFriendSelected; both play the button sound
 * first. RefreshFriends rebuilds the cards from the given profiles on each call. It keeps the
 * created objects in m_friends so that the next refresh can destroy them.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using TMPro;

using CoreFramework;
using CoreFramework.UI;
using Main;

namespace FrameworkOverlay
{
    /// <summary>
    /// Presents the view for a selected game in the games page
    /// </summary>
    public sealed class GameDetailPageView : PageView
    {
        // Inspector
        public GameItem m_gameItem;
        public TextMeshProUGUI m_gameDescription;
        public ScrollRect m_gameDescriptionScrollRect;
        [SerializeField]
        private Transform m_friendsHolder;
        [SerializeField]
        private GameObject m_friendCardPrefab;
        [SerializeField]
        private GameObject m_storeButtonHolder;

        // Members
        private List<GameObject> m_friends = new List<GameObject>();

        public event Action<GameData> OnStorePressed;
        public event Action<ProfileData> OnFriendSelected;

        public void Start()
        {
            // Selecting the game item is forwarded as a store press through OnSelected.
            m_gameItem.OnSelected += OnSelected;
         }

        /// <summary>
        /// Refreshs the friends.
        /// </summary>
        /// <param name="profiles">Profiles.</param>
        /// <param name="gameData">Game data.</param>
        public void RefreshFriends(List<ProfileData> profiles, GameData gameData)
        {
            // destory and reset the previous friends
            foreach (var friend in m_friends)
            {
                Destroy(friend);
            }
            m_friends.Clear();

            foreach (var profileData in profiles)
            {
                // fill out the profile game details
                foreach (var playerGameStat in profileData.m_gamesDetail)
                {
                    // A card is created for each matching game stat, so a profile whose
                    // m_gamesDetail lists this game twice gets two cards, and profiles without it
                    // get none.
                    if (playerGameStat.m_gameID == gameData.m_id)
                    {
                        var friendProfileGo = Instantiate(m_friendCardPrefab, m_friendsHolder);
                        var profileItem = friendProfileGo.GetComponent<ProfileItem>();
                        profileItem.Initialise(profileData, gameData.m_id, true);
                        profileItem.OnSelected += OnFriendPressed;
                        m_friends.Add(friendProfileGo);
                    }
                }
            }
        }

        public void SetStoreButtonVisible(bool visible)
        {
            m_storeButtonHolder.SafeSetActive(visible);
        }

        #region Callbacks

        private void OnSelected(GameData gameData)
        {
            GlobalDirector.Service<AudioService>().PlaySFX(AudioIdentifiers.k_buttonPressed);
            OnStorePressed.SafeInvoke(gameData);
        }

        private void OnFriendPressed(ProfileData profileData)
        {
            GlobalDirector.Service<AudioService>().PlaySFX(AudioIdentifiers.k_buttonPressed);
            OnFriendSelected.SafeInvoke(profileData);
        }

        #endregion
    }
}
