/*
 * Page that shows a profile: Initialise fills the profile header from the data and builds the game
 * list, and RefreshGames can rebuild that list again later on its own. Each game entry is a prefab
 * instance under m_gamesHolder. Selecting an entry plays the button sound and passes the game on
 * through OnGameSelected.
 */
using System;
using System.Collections.Generic;
using CoreFramework;
using UnityEngine;

namespace FrameworkOverlay
{
    public abstract class BaseProfilePageView : PageView
    {
        public event Action<GameData> OnGameSelected;

        public ProfileItem m_profileItem = null;

        [SerializeField]
        private Transform m_gamesHolder = null;
        [SerializeField]
        private GameObject m_gameItemPrefab = null;

        private List<GameItem> m_gameItems = new List<GameItem>();

        public virtual void Initialise(ProfileData profileData)
        {
            m_profileItem.Initialise(profileData, profileData.m_isPlayer);
            RefreshGames(profileData.m_gamesDetail);
        }

        /// <summary>
        /// Only the name is refreshed; the game list stays as it is.
        /// </summary>
        public void RefreshDisplayName()
        {
            m_profileItem.InitialiseName();
        }

        public void RefreshGames(List<GameDetailData> gamesDetail)
        {
            // Old entries are destroyed first, so a refresh replaces the list rather than adding
            // to it; an empty list leaves the holder empty.
            foreach (GameItem gameItem in m_gameItems)
            {
                Destroy(gameItem.gameObject);
            }

            m_gameItems.Clear();

            foreach (GameDetailData gameDetailData in gamesDetail)
            {
                GameObject gameItemObject = Instantiate(m_gameItemPrefab, m_gamesHolder);
                gameItemObject.name = gameDetailData.m_gameID;
                GameItem gameItem = gameItemObject.GetComponent<GameItem>();
                gameItem.Initialise(gameDetailData);
                gameItem.OnSelected += OnGamePressed;
                m_gameItems.Add(gameItem);
            }
        }

        private void OnGamePressed(GameData gameData)
        {
            GlobalDirector.Service<AudioService>().PlaySFX(AudioIdentifiers.k_buttonPressed);
            OnGameSelected.SafeInvoke(gameData);
        }
    }
}
