/*
 * Holds the local player's profile (display name and picture ID) in memory and mirrors it to
 * PlayerPrefs. The server copy is read and written under the "Profile" key of the global data.
 * Initialisation seeds the profile from PlayerPrefs, falling back to the default picture, and
 * registers callbacks that prefetch picture sprites on connect and import Facebook details.
 * RetrieveAccountInfo waits for game metadata and rebuilds ProfileData from the server dictionary
 * plus per-game entries, then replaces the cached copy. The setters read, modify and write the
 * Profile dictionary, and change the cache and PlayerPrefs only when the write succeeds.
 */
using System;
using System.Collections.Generic;
using CoreFramework.Json;
using CoreFramework;
using UnityEngine;

#pragma warning disable 0649
namespace FrameworkOverlay
{
    public sealed class ProfileService: ConnectedService
    {
        // Constants
        public          const           int                                     k_undefinedPicture      = -1;
        public          const           int                                     k_defaultPicture        = 0;
        /// <summary>
        /// Picture IDs are resource paths. An empty string means none chosen, and the default sits
        /// under the same "ProfilePictures/" prefix the grid lists.
        /// </summary>
        public          static          readonly        string                  k_undefinedPictureID    = string.Empty;
        public          static          readonly        string                  k_defaultPictureID      = "ProfilePictures/Default.png";

        /// <summary>
        /// "Profile" names the server sub-dictionary; "Name" and "Picture" are keys inside it and
        /// are also the PlayerPrefs keys.
        /// </summary>
        public          const           string                                  k_keyProfile            = "Profile";
        public          const           string                                  k_keyDisplayName        = "Name";
        const           string                                                  k_keyProfilePicID       = "Picture";
        const           string                                                  k_profilePicturesPattern = "ProfilePictures/";
        const           string                                                  k_profilePicturesFile   = "ProfilePicturesManifest.json";

        ConnectionService                   m_connectionService;
        ServerDataService                   m_serverDataService;
        LoginService                        m_loginService;
        FacebookService                     m_facebookService;
        CoreFramework.ResourceDownloaderService       m_resourceDownloaderService;
        GameDataLoader                      m_gameLoader;

        // Profile Data
        public bool                         m_profileRetrieved              { get; private set; }
        /// <summary>
        /// Seeded from PlayerPrefs at start-up and replaced wholesale whenever a player retrieval
        /// succeeds.
        /// </summary>
        ProfileData                         m_profileData                   = new ProfileData();

        /// <summary>
        /// Filled asynchronously by CacheProfilePictures; lookups return null for IDs whose sprite
        /// has not arrived yet.
        /// </summary>
        Dictionary<string, Sprite>          m_profileSprites                = new Dictionary<string, Sprite>();

        #region Initialisation
        // Service overrides
        public override void OnCompleteInitialisation() {
            // Services
            m_connectionService = CoreFramework.GlobalDirector.Service<ConnectionService>();
            m_serverDataService = CoreFramework.GlobalDirector.Service<ServerDataService>();
            m_loginService      = CoreFramework.GlobalDirector.Service<LoginService>();
            m_facebookService   = CoreFramework.GlobalDirector.Service<FacebookService>();
            // The loader is cast with "as", so it is null if the registered loader is not a
            // GameDataLoader.
            m_gameLoader        = (CoreFramework.GlobalDirector.Service<MetadataService>().GetLoader<GameData>()) as GameDataLoader;

            // Profile Data
            m_profileRetrieved          = false;
            // Both fields are reset before reading PlayerPrefs so a missing key leaves an empty
            // value rather than stale data.
            m_profileData.m_displayName = string.Empty;
            m_profileData.m_pictureID   = string.Empty;

            // Profile Retrieval
            if(PlayerPrefs.HasKey(k_keyDisplayName)) {
                m_profileData.m_displayName = PlayerPrefs.GetString(k_keyDisplayName);
            }

            if (PlayerPrefs.HasKey(k_keyProfilePicID)) {
                m_profileData.m_pictureID = PlayerPrefs.GetString(k_keyProfilePicID);
            }

            // Default Picture
            if (m_profileData.m_pictureID == string.Empty) {
                // Example: with no "Picture" key, or an empty one stored, the picture becomes
                // "ProfilePictures/Default.png".
                m_profileData.m_pictureID = k_defaultPictureID;
            }
            
            // Subscribe to be notified when logged in
            m_connectionService.CallWhenConnected(OnLoggedIn);
            // Facebook details are imported whenever the Facebook service reports a connection.
            m_facebookService.CallWhenConnected(OnFacebookLogged);
        }
        #endregion

        // Public
        #region Profile
        public void RetrieveAccountInfo(Action<ProfileData> callback, bool forceRefresh = false) {
            // Check games loaded
            m_gameLoader.OnDataLoaded.CallWhenTriggered(() => {
                // Retrieve Player Data
                m_serverDataService.RetrievePlayerGlobalData((Dictionary<string, object> dictionary) => {
                    // Default
                    ProfileData profileData = new ProfileData();

                    // Profile
                    if(dictionary.ContainsKey(k_keyProfile)) {
                        // Deserialised into a fresh ProfileData, so fields missing on the server
                        // take ProfileData's defaults rather than the cached values.
                        var profileDictionary = dictionary[k_keyProfile].AsDictionary(true);
                        profileData.Deserialize(profileDictionary);
                    }

                    // Games
                    profileData.ClearGames();
                    // Only visible games are added. Example: visible IDs "A" and "B" with only "A"
                    // in the dictionary yields one game.
                    List<string> gameIDs = m_gameLoader.GetVisibleGameIDs();
                    foreach(string gameID in gameIDs) {
                        if(dictionary.ContainsKey(gameID)) {
                            var gameDictionary = dictionary[gameID].AsDictionary(true);
                            profileData.AddGame(gameID, gameDictionary);
                        }
                    }

                    // Replaces the cache, and m_isPlayer is set only on this successful path,
                    // which makes the controller show connection states.
                    m_profileData = profileData;
                    m_profileData.m_isPlayer = true;
                    m_profileRetrieved = true;
                                            
                    if(m_loginService.IsFacebookLogin()) {
                        // The fresh object has no Facebook data, so it is copied in again for
                        // Facebook logins.
                        m_profileData.SetFacebookData(m_facebookService.m_facebookID, m_facebookService.m_username);
                    }

                    // Update Display Name on server if we have one
                    UpdateTitleDisplayName();

                    // PlayerPrefs
                    PlayerPrefs.SetString(k_keyDisplayName, m_profileData.m_displayName);
                    // Server values overwrite PlayerPrefs, so the next start-up seeds from the
                    // last successful retrieval.
                    PlayerPrefs.SetString(k_keyProfilePicID, m_profileData.m_pictureID);
                    PlayerPrefs.Save();

                    // Offline, the callback instead receives the cached copy unchanged, for
                    // example the one seeded from PlayerPrefs.
                    callback.SafeInvoke(m_profileData);
                },
                () => {
                    // Offline
                    callback.SafeInvoke(m_profileData);
                });
            });
        }

        /// <summary>
        /// Reads another player's data without touching the cache or PlayerPrefs. Offline, the
        /// callback gets a ProfileData holding only the player ID.
        /// </summary>
        public void RetrieveAccountInfo(string playerID, Action<ProfileData> callback) {
            // Retrieve
            ProfileData profileData = new ProfileData{ m_playfabID = playerID };
            m_serverDataService.RetrieveGlobalData(playerID, (Dictionary<string, object> dictionary) => {
                // Profile
                if(dictionary.ContainsKey(k_keyProfile)) {
                    var profileDictionary = dictionary[k_keyProfile].AsDictionary(true);
                    profileData.Deserialize(profileDictionary);
                }

                // Games
                profileData.ClearGames();
                List<string> gameIDs = m_gameLoader.GetVisibleGameIDs();
                foreach(string gameID in gameIDs) {
                    if(dictionary.ContainsKey(gameID)) {
                        var gameDictionary = dictionary[gameID].AsDictionary(true);
                        profileData.AddGame(gameID, gameDictionary);
                    }
                }

                callback.SafeInvoke(profileData);
            },
            () => {
                // Offline
                callback.SafeInvoke(profileData);
            });
        }

        /// <summary>
        /// Returns false only when the name or picture is missing and the login is not Facebook.
        /// Example: an empty name on a guest login gives false, and the same on Facebook gives
        /// true.
        /// </summary>
        public bool HasProfile() {
            // Check Display Name and Profile Picture, as those are the only reliable preferences to use at present
            bool hasProfile = true;

            if(GetDisplayName() == string.Empty || m_profileData.m_pictureID == string.Empty) {
                if(m_loginService.m_loginType != LoginType.Facebook) {
                    hasProfile = false;
                }
            }

            return hasProfile;
        }

        /// <summary>
        /// Facebook logins show the Facebook username; otherwise, and always for
        /// GetTitleDisplayName, the stored profile name is used.
        /// </summary>
        public string GetDisplayName() {
            // Check Facebook
            if(m_loginService.IsFacebookLogin()) {
                return m_facebookService.m_username;
            }

            // No Facebook
            return m_profileData.m_displayName;
        }

        public string GetTitleDisplayName() {
            return m_profileData.m_displayName;
        }

        /// <summary>
        /// Fetches only the Profile dictionary and sets its Name key before writing it back, so
        /// other keys in Profile survive. Local state changes only when the write succeeds, and a
        /// failed fetch reports Error.
        /// </summary>
        public void SetDisplayName(string name, Action<DisplayNameResult> displayNameSetCallback) {
            // Retrieve Profile Data
            m_serverDataService.RetrievePlayerGlobalData(k_keyProfile, (Dictionary<string, object> dictionary) => {
                dictionary.AddOrUpdate(k_keyDisplayName, name);

                m_serverDataService.UpdateGlobalData(k_keyProfile, dictionary, 
                (bool success) => {
                    if(success) {
                        m_profileData.m_displayName = name;
                        // The title display name is only pushed once the profile write has
                        // succeeded.
                        UpdateTitleDisplayName();

                        // Store on device
                        PlayerPrefs.SetString(k_keyDisplayName, name);
                        PlayerPrefs.Save();

                        displayNameSetCallback.SafeInvoke(DisplayNameResult.Success);
                    } else {
                        displayNameSetCallback.SafeInvoke(DisplayNameResult.Error);
                    }
                });
            },
            () => {
                displayNameSetCallback.SafeInvoke(DisplayNameResult.Error);
            });
        }

        /// <summary>
        /// Same read-modify-write as SetDisplayName for the "Picture" key, without updating any
        /// title name.
        /// </summary>
        public void SetProfilePicID(string profilePicID, Action<ProfilePictureResult> pictureUpdateCallback) {
            // Retrieve Profile Data
            m_serverDataService.RetrievePlayerGlobalData(k_keyProfile, (Dictionary<string, object> dictionary) => {
                dictionary.AddOrUpdate(k_keyProfilePicID, profilePicID);

                m_serverDataService.UpdateGlobalData(k_keyProfile, dictionary, (bool success) => {
                    if(success) {
                        m_profileData.m_pictureID = profilePicID;

                        // Store on device
                        PlayerPrefs.SetString(k_keyProfilePicID, profilePicID);
                        PlayerPrefs.Save();

                        pictureUpdateCallback.SafeInvoke(ProfilePictureResult.Success);
                    } else {
                        pictureUpdateCallback.SafeInvoke(ProfilePictureResult.Error);
                    }
                });
            },
            () => {
                pictureUpdateCallback.SafeInvoke(ProfilePictureResult.Error);
            });
        }

        public string GetProfilePictureID() {
            return m_profileData.m_pictureID;
        }

        /// <summary>
        /// A cached Facebook picture takes priority on Facebook logins. Otherwise the cached sprite
        /// for the stored ID is used, or null if not downloaded.
        /// </summary>
        public Sprite GetProfilePicture() {
            if(m_loginService.IsFacebookLogin() && m_profileData.m_facebookPicture != null) {
                return m_profileData.m_facebookPicture;
            }

            return GetProfilePicture(GetProfilePictureID());
        }

        public Sprite GetProfilePicture(string pictureID) {
            Sprite sprite = null;
            // A missing ID yields null instead of an exception.
            if(m_profileSprites.ContainsKey(pictureID)) {
                sprite = m_profileSprites[pictureID];
            }

            return sprite;
        }
        #endregion

        // Internal
        #region Event Handlers
        void OnLoggedIn() {
            // Prefetch Profile Pictures
            CacheProfilePictures();
        }

        /// <summary>
        /// An empty Facebook ID means no Facebook identity, so nothing is imported.
        /// </summary>
        void OnFacebookLogged() {
            // Check Success
            if(m_facebookService.m_facebookID != string.Empty) {
                // Facebook Profile Picture
                m_profileData.SetFacebookData(m_facebookService.m_facebookID, m_facebookService.m_username);

                // Set default Display Name if we haven't got one, but do have a Facebook name
                if(m_profileData.m_displayName == string.Empty && !string.IsNullOrEmpty(m_facebookService.m_firstNameShort)) {
                    // A short first name is used only when no display name exists yet. The null
                    // callback means the result is not reported.
                    SetDisplayName(m_facebookService.m_firstNameShort, null);
                }
            }
        }
        #endregion

        /// <summary>
        /// The downloader is resolved here, at the first connection. Each sprite is cached under
        /// its ID as it arrives, and AddOrUpdate lets a repeated request replace entries.
        /// </summary>
        void CacheProfilePictures() {
            // Profile Pictures
            m_resourceDownloaderService = CoreFramework.GlobalDirector.Service<CoreFramework.ResourceDownloaderService>();
            m_resourceDownloaderService.RequestJsonDictionary(k_profilePicturesFile, (jsonData) => {
                // Build Profile Pictures
                List<string> profilePictures = m_resourceDownloaderService.GetResourceIDs(k_profilePicturesPattern, CoreFramework.StringComparator.StartsWith);

                // Request each and cache
                foreach(string picture in profilePictures) {
                    m_resourceDownloaderService.RequestNewSprite(picture, (Sprite sprite) => {
                        // Cache
                        m_profileSprites.AddOrUpdate(picture, sprite);
                    });
                }
            });
        }

        #region Titles
        /// <summary>
        /// Sends to the server only when online, when the name is non-empty and when it differs
        /// from the login service's copy. The copy is updated first, so repeated calls with the
        /// same name send nothing.
        /// </summary>
        void UpdateTitleDisplayName() {
            if(m_connectionService.m_isOnline) {
                if(!string.IsNullOrEmpty(m_profileData.m_displayName)) {
                    // Check server and local matches
                    if(m_loginService.m_titleDisplayName != m_profileData.m_displayName) {
                        m_loginService.m_titleDisplayName = m_profileData.m_displayName;

                        // Update server
                        m_serverDataService.UpdateTitleDisplayName(m_profileData.m_displayName);
                    }
                }
            }
        }
        #endregion
    }
}
#pragma warning restore 0649
