/*
 * Caches four data sets (user, global, title and publisher) in DataContainer objects and persists
 * them through Serialize and Deserialize. Retrievals answer from a clean, non-empty cache;
 * otherwise they mark the container dirty, flag it as requested and queue the callbacks on it.
 * Once logged in, ServiceUpdate calls Update on each container every tick; while offline, it
 * completes waiting requests from a loaded cache. OnLoggedIn wires each container to its fetch,
 * upload and save methods: user and global data are JSON files on PlayFab entities, title and
 * publisher data come from the client API, and bank data comes from a cloud script.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CoreFramework;
using CoreFramework.Json;
using PlayFab.ClientModels;
using PlayFab.EntityModels;
using Stores;

namespace FrameworkOverlay
{
    public sealed class ServerDataService : ConnectedService, ISavable, ISerializable
    {
        /// <summary>
        /// Keys of the saved dictionary written by Serialize and read by Deserialize. Changing one
        /// orphans data saved under the old key.
        /// </summary>
        private const string k_keyUserData = "UserData";
        private const string k_keyUserUpdates = "UserUpdates";

        private const string k_keyGlobalData = "GlobalData";
        private const string k_keyGlobalUpdates = "GlobalUpdates";

        private const string k_keyTitleData = "TitleData";
        private const string k_keyPublisherData = "PublisherData";

        /// <summary>
        /// File name used for the global data, and also embedded in the public read policy that
        /// InitialisePolicy sets.
        /// </summary>
        private const string k_globalFileName = "GlobalData.json";
        private const string k_userFileName = "UserData.json";

        private ConnectionService m_connectionService;
        private CloudScriptService m_cloudScriptService;
        private LoginService m_loginService;

        /// <summary>
        /// Set only at the end of Deserialize. It lets ServiceUpdate complete offline requests only
        /// after a saved cache has been loaded.
        /// </summary>
        private bool m_loaded = false;

        private DataContainer m_publisherData = new DataContainer();
        private DataContainer m_titleData = new DataContainer();
        private DataContainer m_globalData = new DataContainer();
        private DataContainer m_userData = new DataContainer();

        /// <summary>
        /// One uploader per file keeps the rate-limit history and pending state of each file
        /// separate. The title uploader carries the user data file on the title_player_account
        /// entity.
        /// </summary>
        private PlayfabFileUploader m_globalFileUploader = new PlayfabFileUploader();
        private PlayfabFileUploader m_titleFileUploader = new PlayfabFileUploader();

        /// <summary>
        /// Publisher keys gathered from RetrievePublisherData. Each publisher fetch asks for all of
        /// them, and keys are never removed.
        /// </summary>
        private List<string> m_publisherKeys = new List<string>();

        #region OVERRIDES
        //=================================================

        public override void OnCompleteInitialisation()
        {
            // These services are looked up here, so every other method needs
            // OnCompleteInitialisation to have run first.
            m_connectionService = GlobalDirector.Service<ConnectionService>();
            m_cloudScriptService = GlobalDirector.Service<CloudScriptService>();
            m_loginService = GlobalDirector.Service<LoginService>();

            // OnLoggedIn wires the container delegates, so no container can fetch or upload before
            // the login service reports a connection.
            m_loginService.CallWhenConnected(OnLoggedIn);
            // Keeps the player ID of each container in step with later ID changes from the login
            // service.
            m_loginService.OnPlayfabIDChanged += OnPlayfabIDChanged;
            m_loginService.OnTitleAccountIDChanged += OnTitleAccountIDChanged;
            this.RegisterCaching();
        }

        public override void ServiceUpdate()
        {
            // While offline and with a saved cache loaded, each container that has a waiting
            // request is completed through TriggerSuccess instead of being updated.
            if (!m_connectionService.m_loggedIn)
            {
                if(m_loaded)
                {
                    if (m_globalData.m_requestedData)
                    {
                        m_globalData.TriggerSuccess();
                    }
                    if (m_userData.m_requestedData)
                    {
                        m_userData.TriggerSuccess();
                    }
                    if (m_titleData.m_requestedData)
                    {
                        m_titleData.TriggerSuccess();
                    }
                    if (m_publisherData.m_requestedData)
                    {
                        m_publisherData.TriggerSuccess();
                    }
                }
            }
            else if (!string.IsNullOrEmpty(m_globalData.m_playerID))
            {
                m_globalData.Update();
                m_userData.Update();
                m_titleData.Update();
                m_publisherData.Update();
            }
        }

        public object Serialize()
        {
            // User and global data save both their cached data and their pending server updates,
            // so updates not yet uploaded survive a restart. Title and publisher data save only
            // their cache.
            Dictionary<string, object> dictionary = new Dictionary<string, object>()
            {
                { k_keyUserUpdates, m_userData.m_serverUpdates },
                { k_keyUserData, m_userData.m_cachedData},
                { k_keyGlobalUpdates, m_globalData.m_serverUpdates },
                { k_keyGlobalData, m_globalData.m_cachedData},
                { k_keyTitleData, m_titleData.m_cachedData},
                { k_keyPublisherData, m_publisherData.m_cachedData}
            };
            return dictionary;
        }

        public void Deserialize(object data)
        {
            var dictionary = JsonWrapper.AsDictionary(data);

            // A key that is missing from the saved dictionary leaves the current container data
            // unchanged.
            if (dictionary.ContainsKey(k_keyUserData))
            {
                m_userData.m_cachedData = JsonWrapper.AsDictionary(JsonWrapper.GetValue(dictionary, k_keyUserData));
            }

            if (dictionary.ContainsKey(k_keyUserUpdates))
            {
                m_userData.m_serverUpdates = JsonWrapper.AsDictionary(JsonWrapper.GetValue(dictionary, k_keyUserUpdates));
            }

            m_userData.Validate();
            // The cache is dirty only when both the cached data and the pending updates are empty.
            // For example, a first run with no save forces a fetch, while a save that holds only
            // pending updates keeps the cache clean.
            m_userData.m_cacheDirty = m_userData.m_cachedData.Count == 0 && m_userData.m_serverUpdates.Count == 0;

            if (dictionary.ContainsKey(k_keyGlobalData))
            {
                m_globalData.m_cachedData = JsonWrapper.AsDictionary(JsonWrapper.GetValue(dictionary, k_keyGlobalData));
            }

            if (dictionary.ContainsKey(k_keyGlobalUpdates))
            {
                m_globalData.m_serverUpdates = JsonWrapper.AsDictionary(JsonWrapper.GetValue(dictionary, k_keyGlobalUpdates));
            }

            m_globalData.Validate();
            m_globalData.m_cacheDirty = m_globalData.m_cachedData.Count == 0 && m_globalData.m_serverUpdates.Count == 0;

            if (dictionary.ContainsKey(k_keyTitleData))
            {
                m_titleData.m_cachedData = JsonWrapper.AsDictionary(JsonWrapper.GetValue(dictionary, k_keyTitleData));
            }
            // Title and publisher data have no pending updates, so only an empty cache makes them
            // dirty.
            m_titleData.m_cacheDirty = m_titleData.m_cachedData.Count == 0;

            if (dictionary.ContainsKey(k_keyPublisherData))
            {
                m_publisherData.m_cachedData = JsonWrapper.AsDictionary(JsonWrapper.GetValue(dictionary, k_keyPublisherData));
            }
            m_publisherData.m_cacheDirty = m_publisherData.m_cachedData.Count == 0;

            Debug.LogWarning("ServerDataService loaded");
            m_loaded = true;
        }

        //=================================================
        #endregion

        #region PUBLIC INTERFACE
        //=================================================

        public void SetTitleCacheDirty()
        {
            m_titleData.m_cacheDirty = true;
        }

        public void SetPublisherCacheDirty()
        {
            m_publisherData.m_cacheDirty = true;
        }

        public void SetGlobalCacheDirty()
        {
            m_globalData.m_cacheDirty = true;
        }

        public void SetUserCacheDirty()
        {
            m_userData.m_cacheDirty = true;
        }

        /// <summary>
        /// Narrows the full user data to one key. A missing key yields an empty dictionary instead
        /// of null.
        /// </summary>
        public void RetrievePlayerUserData(string key, Action<Dictionary<string, object>> callback, Action callbackError = null)
        {
            RetrievePlayerUserData((dictionary) =>
            {
                callback.SafeInvoke(JsonWrapper.AsDictionary(dictionary.GetValueOrDefault(key, new Dictionary<string, object>())));
            }, callbackError);
        }


        public void RetrievePlayerUserData(Action<Dictionary<string, object>> callback, Action callbackError = null)
        {
            // On a dirty or empty cache, the callbacks wait on the container's success and error
            // events. Otherwise the callback runs at once with the cached dictionary.
            if (m_userData.m_cacheDirty || m_userData.m_cachedData.Count == 0)
            {
                SetUserCacheDirty();
                m_userData.m_requestedData = true;
                m_userData.OnDataUpdatedSuccess += callback;
                m_userData.OnDataUpdatedError += callbackError;
            }
            else
            {
                callback.SafeInvoke(m_userData.m_cachedData);
            }
        }

        public void RetrieveUserData(string playerID, string key, Action<Dictionary<string, object>> callback, Action callbackError = null)
        {
            RetrieveUserData(playerID, (dictionary) =>
            {
                callback.SafeInvoke(JsonWrapper.AsDictionary(dictionary.GetValueOrDefault(key, new Dictionary<string, object>())));
            }, callbackError);
        }

        /// <summary>
        /// Data of another player is always downloaded fresh and bypasses the cache.
        /// </summary>
        public void RetrieveUserData(string playerID, Action<Dictionary<string, object>> callback, Action callbackError = null)
        {
            RetrieveDataForUser(playerID, callback, callbackError);
        }

        public void RetrievePlayerGlobalData(Action<Dictionary<string, object>> callback, Action callbackError = null)
        {
            // Same cache-or-queue rule as RetrievePlayerUserData, applied to the global container.
            if (m_globalData.m_cacheDirty || m_globalData.m_cachedData.Count == 0)
            {
                SetGlobalCacheDirty();
                m_globalData.m_requestedData = true;
                m_globalData.OnDataUpdatedSuccess += callback;
                m_globalData.OnDataUpdatedError += callbackError;
            }
            else
            {
                callback.SafeInvoke(m_globalData.m_cachedData);
            }
        }

        public void RetrievePlayerGlobalData(string key, Action<Dictionary<string, object>> callback, Action callbackError = null)
        {
            RetrievePlayerGlobalData((dictionary) =>
            {
                // Unlike the other key overloads, a missing key defaults to a JsonDictionary here.
                callback.SafeInvoke(JsonWrapper.AsDictionary(dictionary.GetValueOrDefault(key, new JsonDictionary())));
            }, callbackError);
        }

        public void RetrieveGlobalData(string playerID, string key, Action<Dictionary<string, object>> callback, Action callbackError = null)
        {
            RetrieveGlobalData(playerID, (dictionary) =>
            {
                callback.SafeInvoke(JsonWrapper.AsDictionary(dictionary.GetValueOrDefault(key, new Dictionary<string, object>())));
            }, callbackError);
        }

        /// <summary>
        /// Reads the global file on the master_player_account entity of another player.
        /// InitialisePolicy's public read statement grants read access to this file.
        /// </summary>
        public void RetrieveGlobalData(string playerID, Action<Dictionary<string, object>> callback, Action callbackError = null)
        {
            RetrieveGlobalDataForUser(playerID, callback, callbackError);
        }

        public void RetrieveTitleData(Action<Dictionary<string, object>> callback, Action callbackError = null)
        {
            // Same cache-or-queue rule, applied to the title container.
            if (m_titleData.m_cacheDirty || m_titleData.m_cachedData.Count == 0)
            {
                SetTitleCacheDirty();
                m_titleData.m_requestedData = true;
                m_titleData.OnDataUpdatedSuccess += callback;
                m_titleData.OnDataUpdatedError += callbackError;
            }
            else
            {
                callback.SafeInvoke(m_titleData.m_cachedData);
            }
        }

        public void RetrieveTitleData(string key, Action<Dictionary<string, object>> callback, Action callbackError = null)
        {
            RetrieveTitleData((dictionary) =>
            {
                callback.SafeInvoke(JsonWrapper.AsDictionary(dictionary.GetValueOrDefault(key, new Dictionary<string, object>())));
            }, callbackError);
        }

        public void RetrievePublisherData(string key, Action<Dictionary<string, object>> callback, Action callbackError = null)
        {
            // The cache is checked per key, so a key not yet fetched triggers a refresh even when
            // the cache is clean. The key is then added to m_publisherKeys so the next publisher
            // fetch includes it.
            if (m_publisherData.m_cacheDirty || !m_publisherData.m_cachedData.ContainsKey(key))
            {
                SetPublisherCacheDirty();
                m_publisherKeys.AddUnique(key);
                m_publisherData.m_requestedData = true;
                // The value is read from the container's cache after success, not from the
                // dictionary passed to the handler.
                m_publisherData.OnDataUpdatedSuccess += (dictionary) =>
                {
                    callback.SafeInvoke(JsonWrapper.AsDictionary(m_publisherData.m_cachedData.GetValueOrDefault(key, new Dictionary<string, object>())));
                };
                m_publisherData.OnDataUpdatedError += callbackError;
            }
            else
            {
                callback.SafeInvoke(JsonWrapper.AsDictionary(m_publisherData.m_cachedData.GetValueOrDefault(key, new Dictionary<string, object>())));
            }
        }

        public void UpdateTitleDisplayName(string name, Action<bool> callback = null)
        {
            // The PlayFab ID is appended directly to the given name, with no separator.
            RequestUpdateTitleDisplayName(name + m_loginService.m_playFabID, callback);
        }

        public void UpdateUserData(string key, Dictionary<string, object> value, Action<bool> callback = null)
        {
            // User data is always requested with public permission.
            RequestUpdateUserData(key, value, UserDataPermission.Public, callback);
        }

        public void UpdateGlobalData(string key, Dictionary<string, object> value, Action<bool> callback = null)
        {
            RequestUpdateGlobalData(key, value, callback);
        }

        /// <summary>
        /// Sets a policy that lets every principal ("*") read this player's global data file, so
        /// other players can download it through RetrieveGlobalData. The callback receives true or
        /// false for the outcome.
        /// </summary>
        public void InitialisePolicy(Action<bool> callback = null)
        {

            var request = new SetEntityProfilePolicyRequest
            {
                Entity = new PlayFab.EntityModels.EntityKey()
                {
                    Id = m_loginService.m_playFabID,
                    Type = PlayFab.EntityModels.EntityTypes.master_player_account
                },
                Statements = new List<PlayFab.EntityModels.EntityPermissionStatement>()
                {
                    new PlayFab.EntityModels.EntityPermissionStatement()
                    {
                        Action = "Read",
                        Effect = PlayFab.EntityModels.EffectType.Allow,
                        Resource = $"pfrn:data--master_player_account!{m_loginService.m_playFabID}/Profile/Files/{k_globalFileName}",
                        Condition = null,
                        Principal = "*"
                    }
                }
            };
            PlayFab.PlayFabEntityAPI.SetProfilePolicy(request, (response) =>
            {
                callback.SafeInvoke(true);
            }, (error) =>
            {
                callback.SafeInvoke(false);
            });
        }


        /// <summary>
        /// Fetches data in a chain: current global data, current bank, other bank, then other
        /// global data. Only a failure of the first step calls callbackError. If the other
        /// account's global data fails, that account is deserialized with null data and the
        /// callback still runs. Bank failures never stop the chain, because RetrieveBankForUser
        /// falls back to an empty dictionary.
        /// </summary>
        public void RequestClashingAccountsData(Action<AccountClashData, AccountClashData> callback, Action callbackError)
        {
            RetrieveGlobalDataForUser(m_loginService.m_playFabID, (dictionary) =>
            {
                RetrieveBankForUser(m_loginService.m_playFabID, (bankDictionary) =>
                {
                    var localisedNameCurrent = LocalisationExtension.LocaliseFramework("AccountClashCurrent");
                    AccountClashData currentAccount = new AccountClashData(localisedNameCurrent);
                    currentAccount.Deserialize(dictionary, bankDictionary);
                    
                    var localisedNameOther = LocalisationExtension.LocaliseFramework("AccountClashOther");
                    AccountClashData otherAccount = new AccountClashData(localisedNameOther);
                    RetrieveBankForUser(m_loginService.m_otherPlayFabID, (otherBankDictionary) =>
                    {
                        RetrieveGlobalDataForUser(m_loginService.m_otherPlayFabID, (otherDictionary) =>
                        {
                            otherAccount.Deserialize(otherDictionary, otherBankDictionary);
                            callback(currentAccount, otherAccount);
                        }, 
                        () =>
                        {
                            otherAccount.Deserialize(null, otherBankDictionary);
                            callback(currentAccount, otherAccount);
                        });
                    });
                });
            }, () =>
            {
                callbackError.SafeInvoke();
            });
        }

        public void RetrievePlayerGlobalBank(Action<Dictionary<string, object>> callback)
        {
            RetrieveBankForUser(m_loginService.m_playFabID, callback);
        }

        public void RetrieveGlobalBank(string playerID, Action<Dictionary<string, object>> callback)
        {
            RetrieveBankForUser(playerID, callback);
        }
        
        /// <summary>
        /// Empties every container and marks it dirty, then saves, so the cleared state also
        /// replaces the saved copy.
        /// </summary>
        public void ClearCachedData()
        {
            m_globalData.Clear();
            SetGlobalCacheDirty();
            m_userData.Clear();
            SetUserCacheDirty();
            m_titleData.Clear();
            SetTitleCacheDirty();
            m_publisherData.Clear();
            SetPublisherCacheDirty();
            SaveData();
        }

        //=================================================
        #endregion

        #region PRIVATE INTERFACE
        //=================================================
        private void OnLoggedIn()
        {
            // Global data lives on the master_player_account entity under the PlayFab ID. User
            // data below uses the title account ID instead.
            m_globalData.m_playerID = m_loginService.m_playFabID;
            m_globalData.m_fileName = k_globalFileName;
            m_globalData.RetrieveData = (string playerID, Action<Dictionary<string, object>> callback, Action callbackError) => RetrieveGlobalDataForUser(playerID, callback, callbackError);
            m_globalData.UploadData = delegate(Action<bool> action) { UpdateGlobalData(action); };
            m_globalData.SaveData = delegate () { SaveData(); };

            m_userData.m_playerID = m_loginService.m_titleAccountID;
            m_userData.m_fileName = k_userFileName;
            m_userData.RetrieveData = (string playerID, Action<Dictionary<string, object>> callback, Action callbackError) => RetrieveDataForUser(playerID, callback, callbackError);
            m_userData.UploadData = delegate (Action<bool> action) { UpdateUserData(action); };
            m_userData.SaveData = delegate () { SaveData(); };

            // Title and publisher containers get no UploadData delegate, so these data sets are
            // only ever read.
            m_titleData.RetrieveData = (string key, Action<Dictionary<string, object>> callback, Action callbackError) => RetrieveDataForTitle(key, callback, callbackError);
            m_titleData.SaveData = delegate () { SaveData(); };

            m_publisherData.RetrieveData = (string key, Action<Dictionary<string, object>> callback, Action callbackError) => RetrieveGlobalDataForTitle(key, callback, callbackError);
            m_publisherData.SaveData = delegate () { SaveData(); };

            OnConnected();
        }

        private void OnPlayfabIDChanged(string playfabID)
        {
            m_globalData.m_playerID = playfabID;
        }
        
        private void OnTitleAccountIDChanged(string titleAccountID)
        {
            m_userData.m_playerID = titleAccountID;
        }

        #region DataRetrieval
        private void RetrieveDataForUser(string playerID, Action<Dictionary<string, object>> callback, Action callbackError = null)
        {
            var downloader = new PlayfabFileDownloader(playerID, EntityTypes.title_player_account);
            downloader.DownloadData(callback, callbackError);
        }

        private void RetrieveGlobalDataForUser(string playerID, Action<Dictionary<string, object>> callback, Action callbackError = null)
        {
            var downloader = new PlayfabFileDownloader(playerID, EntityTypes.master_player_account);
            downloader.DownloadData(callback, callbackError);
        }

        /// <summary>
        /// Requests all title data and deserialises each JSON value into the result dictionary.
        /// </summary>
        private void RetrieveDataForTitle(string key, Action<Dictionary<string, object>> callback, Action callbackError = null)
        {
            var request = new GetTitleDataRequest();
            var dictionary = new Dictionary<string, object>();
            PlayFab.PlayFabClientAPI.GetTitleData(request, (result) =>
            {
                foreach(var entry in result.Data)
                {
                    dictionary.Add(entry.Key, JsonWrapper.Deserialize(entry.Value));
                }
                callback.SafeInvoke(dictionary);
            }, (error) =>
            {
                Debug.LogError("Error when retrieving title data - " + error.ErrorMessage);
                callbackError.SafeInvoke();
            });
        }

        private void RetrieveGlobalDataForTitle(string key, Action<Dictionary<string, object>> callback, Action callbackError = null)
        {
            // Every publisher key requested so far is fetched in a single call.
            var request = new GetPublisherDataRequest
            {
                Keys = m_publisherKeys
            };
            var dictionary = new Dictionary<string, object>();
            PlayFab.PlayFabClientAPI.GetPublisherData(request, (result) =>
            {
                foreach (var entry in result.Data)
                {
                    dictionary.Add(entry.Key, JsonWrapper.Deserialize(entry.Value));
                }
                callback.SafeInvoke(dictionary);
            }, (error) =>
            {
                Debug.LogError("Error when retrieving publisher data - " + error.ErrorMessage);
                callbackError.SafeInvoke();
            }); 
        }
        #endregion DataRetrieval

        #region DataUpdation
        private void RequestUpdateTitleDisplayName(string name, Action<bool> callback)
        {
            var request = new UpdateUserTitleDisplayNameRequest
            {
                DisplayName = name
            };
            PlayFab.PlayFabClientAPI.UpdateUserTitleDisplayName(request, (result) =>
            {
                callback.SafeInvoke(true);
            }, (error) =>
            {
                Debug.LogError("Error when updating display name - " + error.ErrorMessage);
                callback.SafeInvoke(false);
            });
        }

        private void RequestUpdateGlobalData(string key, Dictionary<string, object> value, Action<bool> callback)
        {
            // The update is stored as pending and saved, without uploading at once. The upload
            // happens when the container later calls its UploadData delegate, and the callback
            // waits on OnDataUpdated.
            m_globalData.AddPendingUpdates(key, value);
            m_globalData.OnDataUpdated += callback;
            SaveData();
        }

        private void UpdateGlobalData(Action<bool> callback)
        {
            // The uploader is initialised again before each upload, so a player ID changed by
            // OnPlayfabIDChanged is used. The whole cached dictionary is uploaded, not only the
            // changed key.
            m_globalFileUploader.Initialise(m_globalData.m_playerID, EntityTypes.master_player_account, m_globalData.m_fileName);
            m_globalFileUploader.RequestUpload(m_globalData.m_cachedData, ()=>
            {
                // A save follows either outcome, so the container state after the upload is
                // persisted.
                callback.SafeInvoke(true);
                SaveData();
            }, () =>
            {
                callback.SafeInvoke(false);
                SaveData();
            });
        }

        private void RequestUpdateUserData(string key, Dictionary<string, object> value, UserDataPermission permission, Action<bool> callback)
        {
            m_userData.AddPendingUpdates(key, value);
            m_userData.OnDataUpdated += callback;
            SaveData();
        }

        private void UpdateUserData(Action<bool> callback)
        {
            // Same path as UpdateGlobalData, for the user file on the title_player_account entity.
            m_titleFileUploader.Initialise(m_userData.m_playerID, EntityTypes.title_player_account, m_userData.m_fileName);
            m_titleFileUploader.RequestUpload(m_userData.m_cachedData, () =>
            {
                callback.SafeInvoke(true);
                SaveData();
            }, () =>
            {
                callback.SafeInvoke(false);
                SaveData();
            });
        }
        #endregion DataUpdation

        private void RetrieveBankForUser(string playerID, Action<Dictionary<string, object>> callback)
        {
            // On a cloud script error the callback receives an empty dictionary, so callers of the
            // bank methods never see a failure.
            m_cloudScriptService.ImmediateCloudScript("getGlobalBank", new JsonDictionary() { { "playerID", playerID } },
                (dictionary) =>
                {
                    callback.SafeInvoke(dictionary);
                }, () =>
                {
                    callback.SafeInvoke(new Dictionary<string, object>());
                });
        }

        private void SaveData()
        {
            this.Save();
        }


        //=================================================
        #endregion
    }
}
