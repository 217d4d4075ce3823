using System;
using System.Collections.Generic;

using UnityEngine;

using CoreFramework;

namespace FrameworkOverlay
{
    /// <summary>
    /// Provides access to the publisher settings
    /// </summary>
    [CreateAssetMenu(fileName = "GameSettings", menuName = "GameSettings", order = 100)]
    public sealed class GameSettings : ScriptableObject
    {
        // Constants
        private const string k_settingsFile = "GameSettings";
        private const string k_defaultSettings = "GameSettings_Default";
        public bool m_debugBuild;                           // Simple debugging settings to turn off parts of the app e.g. the navigation bar
        [SerializeField]
        private bool m_facebookEnabled = true;
        public string m_gameID = string.Empty;              // The identifier for this game
        [SerializeField]
        [Tooltip("The URL that will be shared (ideally a branch link)")]
        private string m_urlShare = string.Empty;           // The URL that will be shared (ideally a branch link)
        [SerializeField]
        private string m_urlApple = string.Empty;           // The URL that will be opened when invoking the call for "Open Game"
        [SerializeField]
        private string m_urlAmazon = string.Empty;          // The URL that will be opened when invoking the call for "Open Game"
        [SerializeField]
        private string m_urlGoogle = string.Empty;          // The URL that will be opened when invoking the call for "Open Game"
        [SerializeField]
        private bool m_googleEnabled = false;               // Used to turn off Google Play Games on Android
        [SerializeField]
        private bool m_checkPublisherManifestLive = false;  // Versioning (turn off both on to use local files only)
        [SerializeField]
        private bool m_checkPublisherManifestSandbox = true;
        [SerializeField]
        private bool m_checkTitleManifestLive = false;
        [SerializeField]
        private bool m_checkTitleManifestSandbox = true;
        [SerializeField]
        private bool m_leaderboardsEnabled = false;         // Used to stop the default behaviour (false) of syncing leaderboards/downloading friends scores
        [SerializeField]
        private bool m_leaderboardsDisplayed = false;       // Used to turn off displaying leaderboards to the user
        [SerializeField]
        private List<string> m_leaderboardNames = new List<string>();   
        [SerializeField]
        private bool m_multiplayerEnabled = false;          // Used to allow Google Play Games multiplayer
        [SerializeField]
        private bool m_requiresConnection = false;          // Used in conjunction with multiplayer
        [SerializeField]
        private bool m_turnBasedChallenge = false;          // Used with turn based multiplayer
        [SerializeField]
        private bool m_deepLinkingEnabled = false;          // Used to turn off deep linking requests
        // Ads
        [SerializeField]
        private bool m_adsEnabled = false;          // Used to turn off Unity Ads
        [SerializeField]
        private AdsData m_adsDataAndroid = new AdsData();
        [SerializeField]
        private AdsData m_adsDataiOS = new AdsData();
        [SerializeField]
        private bool m_apConversionEnabled = true;  // Used to turn off AP Conversion Tracking
        [SerializeField]
        private bool m_usingIAPs = false;           // Sets framework behaviour to auto-initialise IAPs and relevant GUIs

        // Unity Purchasing
        [SerializeField] 
        private string m_catalogVersion = "1";      // DEBUG ONLY - register the expected catalog version with the server, server will feed back correct version.
        [SerializeField]
        private string m_storeIDAndroid = "GooglePlay";
        [SerializeField]
        private string m_storeIDiOS = "iOS";

        // Members
        private Version m_currentVersion = null;
        private GameData m_gameData;
        private static GameSettings s_instance = null;

        public static GameSettings Instance()
        {
            if (s_instance == null)
            {
                // try to load an instance
                var settings = Resources.Load(k_settingsFile) as GameSettings;
                if (settings != null)
                {
                    s_instance = settings;
                }
                else
                {
                    // fallback on the default settings
                    settings = Resources.Load(k_defaultSettings) as GameSettings;
                    s_instance = settings;
                }
            }

            return s_instance;
        }

        public bool FacebookEnabled
        {
            get { return m_facebookEnabled; }
        }

        public bool GoogleEnabled
        {
            get { return m_googleEnabled; }
        }

        public bool APConversionEnabled
        {
            get { return m_apConversionEnabled; }
        }

        public bool LeaderboardsEnabled
        {
            get { return m_leaderboardsEnabled; }
        }

        public bool LeaderboardsDisplayed
        {
            get { return m_leaderboardsDisplayed; }
        }

        public List<string> LeaderboardNames
        {
            get { return m_leaderboardNames; }
        }

        public bool MultiplayerEnabled
        {
            get { return m_multiplayerEnabled; }
        }

        public bool RequiresConnection
        {
            get { return m_requiresConnection; }
        }

        public bool TurnBasedChallenge
        {
            get { return m_turnBasedChallenge; }
        }

        public bool DeepLinkingEnabled
        {
            get { return m_deepLinkingEnabled; }
        }

        public bool AdsEnabled
        {
            get { return m_adsEnabled; }
        }

        public bool IAPsEnabled
        {
            get { return m_usingIAPs; }
        }

        public string CatalogVersion
        {
            get { return m_catalogVersion; }
        }

        /// <summary>
        /// Shortcut to retrieve the GameData pertaining to this game
        /// (Note: This will be loaded when downloaded)
        /// </summary>
        /// <returns></returns>
        public GameData GetGameData()
        {
            if (m_gameData == null)
            {
                var gameDataLoader = GlobalDirector.Service<MetadataService>().GetLoader<GameData>();
                m_gameData = gameDataLoader.GetItem(m_gameID);
            }
            return m_gameData;
        }

        /// <summary>
        /// Returns the version of the application
        /// </summary>
        /// <returns></returns>
        public Version GetCurrentVersion()
        {
            if (m_currentVersion == null)
            {
                m_currentVersion = new Version(Application.version);
            }
            return m_currentVersion;
        }

        /// <summary>
        /// Returns the URL that is shared in by the Share.cs component
        /// </summary>
        /// <returns></returns>
        public string GetShareURL()
        {
            return m_urlShare;
        }

        public string GetStoreURL()
        {
            var urlStore = string.Empty;

            if(DeviceUtils.IsKindle())
            {
                urlStore = m_urlAmazon;
            }
            else
            {
                urlStore = m_urlGoogle;
            }

            return urlStore;
        }

        public AdsData GetAdsData()
        {
            // if we end up running on other platforms, select the adsDataiOS
            return m_adsDataAndroid;
        }

        public string GetIAPStoreID()
        {
            // if we end up running on other platforms, select the StoreIDiOS
            return m_storeIDAndroid;
        }

        /// <summary>
        /// Gets the key of the publisher manifest to check
        /// </summary>
        /// <returns></returns>
        public string GetPublisherManifestKey()
        {
            var key = string.Empty;
            if (m_checkPublisherManifestSandbox)
            {
                key = "MasterManifestSandbox";
            }
            else if (m_checkPublisherManifestLive)
            {
                key = "MasterManifest";
            }

            return key;
        }

        /// <summary>
        /// Gets the key of the title manifest to check
        /// </summary>
        /// <returns></returns>
        public string GetTitleManifestKey()
        {
            var key = string.Empty;
            if (m_checkTitleManifestSandbox)
            {
                key = "GameManifestSandbox";
            }
            else if (m_checkTitleManifestLive)
            {
                key = "GameManifest";
            }

            return key;
        }
    }
}
