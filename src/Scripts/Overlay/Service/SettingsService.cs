using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using CoreFramework;
using CoreFramework.Json;

namespace FrameworkOverlay
{
    public abstract class SettingsService : Service
    {
        // Constants
        private const string k_settingsFileIDFormat = "GameSettingsData/{0}.json";
        private const string k_keyFacebookInvitesEnabled = "FacebookInvitesEnabled";
        private const string k_keyFriendCachingHours = "FriendCachingHours";
        private const string k_keyDisableAdAfterPurchase = "DisableAdAfterPurchase";
        private const string k_keyVideoAdSpacing = "VideoAdSpacing";

        // Services
        private AdService m_adService;
        private ResourceDownloaderService m_resourceDownloaderService;

        // Interface
        public bool m_loaded { get; private set; }
        public bool m_facebookInvitesEnabled { get; protected set; }
        public int m_friendCachingHours { get; protected set; }
        public int m_videoAdSpacing { get; private set; }
        public bool m_disableAdsAfterPurchase { get; private set; }

        // Constructor
        public SettingsService()
        {
            m_loaded = false;
            m_facebookInvitesEnabled = true;    // default to true to avoid handling something like AddFriend requests don't return a result
            m_friendCachingHours = 48;          // default to caching friends for 48 hours
            m_videoAdSpacing = 0;               // default to 'off'
            m_disableAdsAfterPurchase = true;
        }

        /// <summary>
        /// Called once all our services have been initialised (called once only)
        /// </summary>
        public override void OnCompleteInitialisation()
        {
            m_adService = GlobalDirector.Service<AdService>();
            var fileID = string.Format(k_settingsFileIDFormat, GameSettings.Instance().m_gameID);
            m_resourceDownloaderService = GlobalDirector.Service<ResourceDownloaderService>();
            m_resourceDownloaderService.OnMasterManifestUpdated += () => 
            {
                // download the game specific settings data from "GameSettingsData/{0}.json", where {0} is our gameID
                if (m_resourceDownloaderService.HasResourceID(fileID))
                {
                    m_resourceDownloaderService.RequestJsonDictionary(fileID, (jsonData) => 
                    {
                        if (jsonData != null)
                        {
                            // load the framework settings first
                            LoadFrameworkSettings(jsonData);
                            
                            // load any overidden settings
                            LoadSettings(jsonData);
                        }

                        m_loaded = true;
                        OnSettingsLoaded.SafeInvoke();
                    });
                }
            };
        }

        /// <summary>
        /// Returns the type of the base of this service
        /// </summary>
        /// <returns></returns>
        public override Type GetBaseType()
        {
            return typeof(SettingsService);
        }

        /// <summary>
        /// Called when the settings have been successfully loaded from the cloud
        /// </summary>
        public event Action OnSettingsLoaded;

        /// <summary>
        /// Lets the Games React to game specific settings from the cloud
        /// </summary>
        /// <param name="jsonData"></param>
        protected abstract void LoadSettings(Dictionary<string, object> jsonData);

        /// <summary>
        /// Loads any settings specific to the framework
        /// </summary>
        /// <param name="jsonData"></param>
        private void LoadFrameworkSettings(Dictionary<string, object> jsonData)
        {
            if(jsonData.ContainsKey(k_keyFacebookInvitesEnabled))
            {
                m_facebookInvitesEnabled = jsonData.GetBool(k_keyFacebookInvitesEnabled, false);
            }

            if (jsonData.ContainsKey(k_keyFriendCachingHours))
            {
                m_friendCachingHours = jsonData.GetInt(k_keyFriendCachingHours, false);
            }

            if (jsonData.ContainsKey(k_keyVideoAdSpacing))
            {
                m_videoAdSpacing = jsonData.GetInt(k_keyVideoAdSpacing, false);
            }

            if (jsonData.ContainsKey(k_keyDisableAdAfterPurchase))
            {
                m_disableAdsAfterPurchase = jsonData.GetBool(k_keyDisableAdAfterPurchase, false);
            }

            if (m_adService != null)
            {
                m_adService.SetAdSpacing(m_videoAdSpacing);
            }
        }
    }
}
