/*
 * Wraps Unity Ads using the app, banner and video placement ids read from GameSettings at
 * initialisation. The banner calls do nothing unless ads were enabled at that point and DisableAds
 * has not run since. The rewarded video calls do not check that flag.
 */
using System;
using CoreFramework;
using UnityEngine.Advertisements;

namespace FrameworkOverlay
{
    /// <summary>
    /// Banner and rewarded video ads through Unity Ads, with the placements of the game's settings
    /// </summary>
    public sealed class AdService : Service
    {
        private AdsData m_adsData;
        private bool m_adsEnabled;
        private int m_adSpacing;

        public override void OnCompleteInitialisation()
        {
            m_adsData = GameSettings.Instance().GetAdsData();
            m_adsEnabled = GameSettings.Instance().AdsEnabled;
            if (m_adsEnabled)
            {
                Advertisement.Initialize(m_adsData.m_appID);
            }
        }

        /// <summary>The number of games between two video ads (0: off)</summary>
        public void SetAdSpacing(int spacing)
        {
            m_adSpacing = spacing;
        }

        public void DisableAds()
        {
            // HideBanner runs before the flag is cleared because it checks the flag; in the other
            // order a shown banner would stay on screen.
            HideBanner();
            m_adsEnabled = false;
        }

        public void ShowBanner()
        {
            if (m_adsEnabled)
            {
                Advertisement.Banner.Show(m_adsData.m_bannerID);
            }
        }

        public void HideBanner()
        {
            if (m_adsEnabled)
            {
                Advertisement.Banner.Hide();
            }
        }

        public bool AreRewardedAdsReady()
        {
            return Advertisement.IsReady(m_adsData.m_videoID);
        }

        public void ShowRewardedAd(Action<bool> callback)
        {
            // The callback gets true only for a finished video; a skipped or failed one gives
            // false.
            Advertisement.Show(m_adsData.m_videoID, new ShowOptions { resultCallback = (ShowResult result) => callback.SafeInvoke(result == ShowResult.Finished) });
        }
    }
}
