/*
 * Rebuilds a list of game item widgets from game data and passes their selection upward.
 * RefreshGames removes the old items, then creates, initialises and subscribes one prefab copy per
 * game under the holder. A press plays the button sound and raises OnGameSelected with that item's
 * game data.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using CoreFramework;
using CoreFramework.UI;

namespace FrameworkOverlay
{
    /// <summary>
    /// Presents a view containing all of the games in a publisher
    /// </summary>
    public sealed class GamesPageView : PageView
    {
        // Inspector
        [SerializeField]
        private Transform m_gamesHolder;
        [SerializeField]
        private GameObject m_gameItemPrefab;

        // Members
        private List<GameItem> m_gameItems = new List<GameItem>();

        public event Action<GameData> OnGameSelected;

        public void RefreshGames(List<GameData> gameList)
        {
            // destroy all of the previous game items
            foreach (var game in m_gameItems)
            {
                // Unsubscribe before destroying so the removed item no longer calls into this
                // view.
                game.OnSelected -= OnGamePressed;
                Destroy(game.gameObject);
            }
            // Clearing the list means the next refresh does not try to destroy these items again.
            m_gameItems.Clear();

            // create a game item for each one
            foreach (var gameData in gameList)
            {
                var gameItemGo = Instantiate(m_gameItemPrefab, m_gamesHolder);
                gameItemGo.name = gameData.m_id;
                var gameItem = gameItemGo.GetComponent<GameItem>();
                gameItem.Initialise(gameData);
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
