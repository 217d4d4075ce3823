using System;

using CoreFramework;
using CoreFramework.UI;
using UnityEngine;

namespace FrameworkOverlay
{
    public sealed class GamesPageController : PageController
    {
        // Members
        private GameDataLoader m_gameLoader;
        private GamesPageView m_gamesPageView;
        private bool m_firstInitialisation = true;

        public GamesPageController(LocalDirector localDirector, PageView pageView)
            : base(localDirector, pageView)
        {
            m_gamesPageView = pageView as GamesPageView;
        }

        protected override void InitialiseInternal(Action callback)
        {
            m_gamesPageView.OnGameSelected += OnGameSelected;

            m_gameLoader = GlobalDirector.Service<MetadataService>().GetLoader<GameData>() as GameDataLoader;

            // register a delegate to be called once the data is loaded
            m_gameLoader.OnDataLoaded.CallWhenTriggered(()=> 
            {
                InitialiseGames();
                callback.SafeInvoke();
            });
        }

        protected override void RefreshInternal(Action callback)
        {
            // don't initialise this page again if the player just navigated away and back
            if (m_firstInitialisation)
            {
                m_firstInitialisation = false;
            }
            else
            {
                // re-initialise to check if we have been logged in or out of the facebook service
                InitialiseGames();
            }
            
            callback.SafeInvoke();
        }

        private void InitialiseGames()
        {
            var visibleGames = m_gameLoader.GetVisibleGames();
            m_gamesPageView.RefreshGames(visibleGames);
        }

        private void OnGameSelected(GameData gameData)
        {
            m_overlayDirector.RequestPageChange(PageType.GameDetail, gameData);
        }
    }
}
