/*
 * Holds four advertising identifiers, an app ID and banner, interstitial and video IDs, defaulting
 * to empty strings.
 */
using CoreFramework;
using CoreFramework.Json;

using UnityEngine;
using UnityEngine.Advertisements;

using Action = System.Action;

namespace FrameworkOverlay
{
    [System.Serializable]
    public sealed class AdsData
    {
        public string m_appID = string.Empty;
        public string m_bannerID = string.Empty;
        public string m_interstitialID = string.Empty;
        public string m_videoID = string.Empty;
    }
}
