/*
 * Keeps a local cache of remote resources described by JSON manifests, and serves text, binary,
 * texture and sprite requests from that cache or by download. Initialise loads the saved
 * downloaded list and the bundled cached manifests, then reads the game manifest and after it the
 * master manifest. A manifest's Resources array registers entries in m_resourcesManifest, and its
 * Manifests array queues more manifests. Requests that miss the cache join one of three queues,
 * and ServiceUpdate moves each queue forward one item at a time through ProcessDownload, which
 * writes the result to the cache and records it in m_downloadedResources. Comparing those two
 * dictionaries decides whether a cached copy is still current.
 */
namespace CoreFramework
{
    // ------------------------------------------------------------------------------------------------
    // INCLUDES
    // ------------------------------------------------------------------------------------------------

    using System;
    using System.Collections.Generic;
    using System.IO;
    using UnityEngine;

    // ========================================================================================================================== //

    /// <summary>
    /// Service that handles resource downloads, offers caching and error recovery 
    /// using a server hosted json array as manifest
    /// </summary>
    public sealed class ResourceDownloaderService : Service
    {
        // ------------------------------------------------------------------------------------------------
        // TYPES
        // ------------------------------------------------------------------------------------------------

        private delegate int RequestData(ResourceData resource, Action<string, byte[]> callback, Action callbackError);
        /// <summary>
        /// Returns true when the resource was found in the cache and a read has started, in which
        /// case the callback later gets the text or the bytes; false sends ProcessDownload on to
        /// the network fetch.
        /// </summary>
        private delegate bool TryLoadFromFile(QueuedDownloadResource resource, Action<string, byte[]> callback);
        /// <summary>
        /// Writes the fetched text or bytes to the cache under filename and calls back when the
        /// write completes; each queue's version uses only the argument that matches its kind.
        /// </summary>
        private delegate void WriteToFile(string stringData, byte[] data, string filename, Action callback);

        /// <summary>
        /// One manifest entry, read from a manifest's Resources or Manifests array or from the
        /// saved downloaded list. The same type holds both the expected state in
        /// m_resourcesManifest and the cached state in m_downloadedResources, and
        /// HasResourceChanged compares a pair of them.
        /// </summary>
        private sealed class ResourceData : Json.ISerializable
        {
            /// <summary> Key for unique resource ID </summary>
            private const string k_keyID = "ID";

            /// <summary> Key for resource url </summary>
            private const string k_keyURL = "URL";

            /// <summary> Key for resource type: string or data </summary>
            private const string k_keyType = "Type";

            /// <summary> Key for resource date of creation or last change </summary>
            private const string k_keyDate = "Date";

            /// <summary> Key for resource checksum </summary>
            private const string k_keyChecksum = "Checksum";

            /// <summary> Key for resource auto download flag </summary>
            private const string k_keyAutoDownload = "AutoDownload";

            /// <summary> Time format used when serializing dates </summary>
            private const string k_timeFormat = "dd.MM.yyyy HH:mm:ss";

            /// <summary> Checksum </summary>
            public string m_checksum = string.Empty;

            /// <summary> Provides information about auto downloading the file </summary>
            public bool m_autoDownload = false;

            /// <summary> Provides information about the manifest being a master manifest </summary>
            public bool m_masterManifest = false;

            /// <summary> Unique identifier </summary>
            public string m_id = string.Empty;

            /// <summary> URL for downloading the resource </summary>
            public string m_url = string.Empty;

            /// <summary> Resource type to indicate if data is string or data </summary>
            public string m_type = string.Empty;

            /// <summary> Date of creation or last change </summary>
            public DateTime m_date = DateTime.MinValue;

            // ------------------------------------------------------------------------------------------------
            // METHODS
            // ------------------------------------------------------------------------------------------------

            public object Serialize()
            {
                // Only ID, URL, Checksum and Date are written, so entries restored from the saved
                // list come back with an empty type and both flags false; the date uses the same
                // format that Deserialize parses.
                JsonDictionary serializedResource = new JsonDictionary()
                {
                    { k_keyID, m_id },
                    { k_keyURL, m_url },
                    { k_keyChecksum, m_checksum },
                    { k_keyDate, m_date.ToString(k_timeFormat) }
                };
                return serializedResource;
            }

            /// <summary>
            /// Missing keys fall back to empty strings or false, and a missing date leaves m_date
            /// at DateTime.MinValue, which is earlier than any real date in HasResourceChanged and
            /// IsResourceExpired.
            /// </summary>
            public void Deserialize(object data)
            {
                Dictionary<string, object> deserializedResource = Json.JsonWrapper.AsDictionary(data);

                m_id = Json.JsonWrapper.AsString(DictionaryUtils.GetValueOrDefault(deserializedResource, k_keyID, string.Empty));
                m_url = Json.JsonWrapper.AsString(DictionaryUtils.GetValueOrDefault(deserializedResource, k_keyURL, string.Empty));
                m_type = Json.JsonWrapper.AsString(DictionaryUtils.GetValueOrDefault(deserializedResource, k_keyType, string.Empty));
                m_checksum = Json.JsonWrapper.AsString(DictionaryUtils.GetValueOrDefault(deserializedResource, k_keyChecksum, string.Empty));
                m_autoDownload = Json.JsonWrapper.AsBool(DictionaryUtils.GetValueOrDefault(deserializedResource, k_keyAutoDownload, false));
                // The master flag is read with the outer class's MasterManifest key, so an entry
                // in a Manifests array is marked as master by that field in its own JSON object.
                m_masterManifest = Json.JsonWrapper.AsBool(DictionaryUtils.GetValueOrDefault(deserializedResource, ResourceDownloaderService.k_keyMasterManifest, false));

                string serializedDate = Json.JsonWrapper.AsString(DictionaryUtils.GetValueOrDefault(deserializedResource, k_keyDate, string.Empty));
                if (serializedDate != string.Empty)
                {
                    // ParseExact with the invariant culture accepts only the exact day.month.year
                    // hour:minute:second layout and throws FormatException for any other non-empty
                    // text.
                    m_date = DateTime.ParseExact(serializedDate, k_timeFormat, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
        }

        /// <summary>
        /// One pending request in a DownloadQueue. Text entries set m_callbackText, data entries
        /// set m_callbackData and manifest entries set m_callback; m_index and m_batchAmount place
        /// a manifest within the Manifests array that queued it.
        /// </summary>
        private class QueuedDownloadResource
        {
            public ResourceData m_resourceData;
            public Action m_callback;
            public Action<string> m_callbackText;
            public Action<byte[]> m_callbackData;
            /// <summary>
            /// Position in its batch, counted from 1; only the entry whose index equals
            /// m_batchAmount runs m_callback, so the defaults of 1 and 1 make a lone entry the last
            /// of its batch.
            /// </summary>
            public int m_index = 1;
            public int m_batchAmount = 1;
            /// <summary>
            /// With k_retryAmount at 3, a failing download is tried four times: the counter drops
            /// to 2, 1 and 0 after the first three failures, and the fourth failure removes the
            /// entry.
            /// </summary>
            public int m_retryAmount = k_retryAmount;
        }

        /// <summary>
        /// First-in, first-out list of pending downloads. m_downloading is true while the head
        /// entry is in flight, and the head stays in the list until it finishes, so a failure can
        /// retry it in place.
        /// </summary>
        private class DownloadQueue
        {
            public List<QueuedDownloadResource> m_downloadList = new List<QueuedDownloadResource>();
            public bool m_downloading = false;
        }

        // ------------------------------------------------------------------------------------------------
        // EVENTS
        // ------------------------------------------------------------------------------------------------

        /// <summary> Event called when the downloaded master manifest has been read </summary>  
        public event Action OnMasterManifestUpdated;

        // ------------------------------------------------------------------------------------------------
        // FIELDS
        // ------------------------------------------------------------------------------------------------

        public const string k_keyManifests = "Manifests";
        /// <summary>
        /// Top-level manifest key whose array lists resource entries; LoadResources registers each
        /// one.
        /// </summary>
        public const string k_keyResources = "Resources";
        /// <summary>
        /// Per-entry flag read by ResourceData.Deserialize; when a manifest with this flag
        /// downloads successfully, m_manifestDownloaded is set and OnMasterManifestUpdated is
        /// raised.
        /// </summary>
        public const string k_keyMasterManifest = "MasterManifest";
        public const string k_keyMasterManifestSandbox = "MasterManifestSandbox";
        public const string k_keyGameManifest = "GameManifest";
        public const string k_keyGameManifestSandbox = "GameManifestSandbox";

        /// <summary>
        /// Type values and file endings that AutoDownload uses to choose the text or binary path;
        /// an ID ending in json is fetched as text even without a type.
        /// </summary>
        private const string k_resourceTypeText = "text";
        private const string k_resourceTypeBinary = "binary";
        private const string k_extensionJson = "json";
        private const string k_extensionPng = "png";
        private const string k_extensionJpg = "jpg";
        private const int k_retryAmount = 3;
        /// <summary>
        /// Resources path format for a bundled cached copy; GetCachedPathFromID strips the
        /// extension first, so Images/logo.png becomes Cache/Images/logo.
        /// </summary>
        private const string k_cachedDataPath = "Cache/{0}";

        private const string k_defaultManifestPath = "Manifest/DefaultManifest";
        /// <summary>
        /// Cache-relative files holding serialized downloaded lists; both are read into
        /// m_downloadedResources at start-up, and SaveDownloadedManifest writes the combined list
        /// to k_downloadedManifestPath.
        /// </summary>
        private const string k_downloadedManifestPath = "Manifest/DownloadedManifest.json";
        private const string k_gameDownloadedManifestPath = "GameManifest/DownloadedManifest.json";
        /// <summary>
        /// Resource IDs that Initialise requests for the master and game manifests; they go through
        /// the normal text path, so they must be in the cache or in the manifest.
        /// </summary>
        private const string k_masterManifestKey = "MasterManifest.json";
        private const string k_gameManifestKey = "GameManifest.json";

        /// <summary>
        /// Starting size for new textures; LoadImage replaces it with the decoded image's own
        /// dimensions.
        /// </summary>
        private const int k_defaultTextureSize = 256;

        /// <summary>
        /// Seven days, added to the server time by the short AddResourceURL overload to set the
        /// entry date.
        /// </summary>
        private readonly TimeSpan k_defaultExpirationTime = new TimeSpan(7, 0, 0, 0, 0);

        /// <summary>
        /// Entries as the manifests currently describe them, keyed by ID; every request lookup
        /// reads from here.
        /// </summary>
        private Dictionary<string, ResourceData> m_resourcesManifest = new Dictionary<string, ResourceData>();
        /// <summary>
        /// Entries whose files have been written to the cache, with the state they had when
        /// written; SaveDownloadedManifest persists these.
        /// </summary>
        private Dictionary<string, ResourceData> m_downloadedResources = new Dictionary<string, ResourceData>();
        /// <summary>
        /// Listeners for each manifest ID, run when that manifest finishes loading as the last
        /// entry of its batch.
        /// </summary>
        private Dictionary<string, Action> m_manifestChangeDelegates = new Dictionary<string, Action>();

        /// <summary>
        /// Three separate queues, so one manifest, one text file and one binary file can each be in
        /// flight at once, but never two of the same kind.
        /// </summary>
        private DownloadQueue m_manifestsToDownload = new DownloadQueue();
        private DownloadQueue m_textToDownload = new DownloadQueue();
        private DownloadQueue m_dataToDownload = new DownloadQueue();

        /// <summary>
        /// Maps a resource ID to the id that WebRequestService returned, used for blocking or
        /// cancelling; an entry exists only while a request is in flight.
        /// </summary>
        private Dictionary<string, int> m_resourcesRequested = new Dictionary<string, int>();

        private ServerTimeService m_serverTimeService = null;
        private WebRequestService m_webRequestService = null;

        /// <summary>
        /// Set once a master manifest has been read; LoadManifests sets it back to false when a
        /// Manifests array queues a master manifest again.
        /// </summary>
        private bool m_manifestDownloaded = false;
        /// <summary>
        /// Dirty flag, so that many RequestSave calls within one frame cause only one write in
        /// ServiceUpdate.
        /// </summary>
        private bool m_saveManifest = false;
        /// <summary>
        /// While false, requests that miss the cache get null at once instead of being queued.
        /// Initialise keeps it false until the game and master manifests have been read, so those
        /// reads and their auto-downloads use only the cache.
        /// </summary>
        private bool m_tryToDownload = false;

        // ------------------------------------------------------------------------------------------------
        // METHODS
        // ------------------------------------------------------------------------------------------------

        public override void OnCompleteInitialisation()
        {
            // Both services are looked up here, once all services exist; AddResourceURL and
            // downloads use them, so they depend on this having run.
            m_serverTimeService = GlobalDirector.Service<ServerTimeService>();
            m_webRequestService = GlobalDirector.Service<WebRequestService>();
        }

        /// <summary>
        /// Builds the manifest in chained steps: restore the downloaded list and the bundled
        /// caches, copy that list as the starting manifest, then load the game manifest and after
        /// it the master manifest. The callback runs after the master manifest's LoadManifest
        /// completes, or straight away when no master manifest could be read.
        /// </summary>
        public void Initialise(Action callback)
        {
            m_tryToDownload = false;

            LoadDownloadedManifest(() =>
            {
                // Starting from a copy of the cached entries means HasResourceChanged finds
                // matching pairs, so cached files can be read before any manifest names them.
                m_resourcesManifest = new Dictionary<string, ResourceData>(m_downloadedResources);
                RequestJsonDictionary(k_gameManifestKey, (gameJsonData) =>
                {
                    LoadManifest(gameJsonData, () =>
                    {
                        RequestJsonDictionary(k_masterManifestKey, (jsonData) =>
                        {
                            // Null means the master manifest could not be read from the cache; the
                            // service then carries on with m_manifestDownloaded still false.
                            if (jsonData != null)
                            {
                                LoadManifest(jsonData,
                                () =>
                                {
                                    // The flags are set before the event and the callback, so
                                    // handlers see IsManifestDownloaded as true and their requests
                                    // can be queued for download.
                                    m_tryToDownload = true;
                                    m_manifestDownloaded = true;
                                    OnMasterManifestUpdated.SafeInvoke();
                                    callback.SafeInvoke();
                                });
                            }
                            else
                            {
                                m_tryToDownload = true;
                                callback.SafeInvoke();
                            }
                        });
                    });
                });
            });
        }

        /// <summary>
        /// Runs every frame: a pending save is written first, then each queue may start one new
        /// item if nothing of its kind is in flight.
        /// </summary>
        public override void ServiceUpdate()
        {
            if (m_saveManifest)
            {
                SaveDownloadedManifest();
                m_saveManifest = false;
            }
            UpdateManifestDownloads();
            UpdateTextDownloads();
            UpdateDataDownloads();
        }

        public bool IsManifestDownloaded()
        {
            return m_manifestDownloaded;
        }

        public void LoadLocalManifest(string filePath, Action callback = null)
        {
            // Resources.Load takes the path without extension and returns null when the asset is
            // missing, in which case only the callback runs.
            TextAsset textAsset = Resources.Load<TextAsset>(filePath);
            if (textAsset != null)
            {
                Dictionary<string, object> jsonFromAsset = Json.JsonWrapper.AsDictionary(Json.JsonWrapper.ParseJsonFromTextAsset(textAsset));
                LoadManifest(jsonFromAsset, callback);
            }
            else
            {
                callback.SafeInvoke();
            }
        }

        public void AddResourceURL(string resourceID, string url)
        {
            AddResourceURL(resourceID, url, k_defaultExpirationTime);
        }

        /// <summary>
        /// Registers or replaces an entry only when the ID is new or its URL differs; with the same
        /// URL nothing changes, even if expireTime differs.
        /// </summary>
        public void AddResourceURL(string resourceID, string url, TimeSpan expireTime)
        {
            if (!m_resourcesManifest.ContainsKey(resourceID) || m_resourcesManifest[resourceID].m_url != url)
            {
                // The date is the server time plus expireTime; AddDownloadedResource keeps such a
                // future date, because it only raises dates that are already past.
                ResourceData resourceData = new ResourceData()
                {
                    m_id = resourceID,
                    m_url = url,
                    m_date = m_serverTimeService.GetCurrentTime() + expireTime
                };

                DictionaryUtils.AddOrUpdate(m_resourcesManifest, resourceID, resourceData);
                RequestSave();
            }
        }

        public bool HasResourceID(string resourceID)
        {
            return m_resourcesManifest.ContainsKey(resourceID);
        }

        public bool IsResourceAvailable(string resourceID)
        {
            // Needs both a record in the downloaded list and the file on disk; unlike the request
            // methods, it does not compare against the manifest entry.
            return m_downloadedResources.ContainsKey(resourceID) && FileSystem.DoesFileExist(resourceID, FileSystem.Location.Cache);
        }

        public List<string> GetResourceIDs(string pattern = "", StringComparator comparator = StringComparator.StartsWith)
        {
            List<string> resourceIDs = new List<string>();

            foreach (string resourceID in m_resourcesManifest.Keys)
            {
                // An empty pattern returns every manifest ID; otherwise each ID is tested with the
                // Matches extension using the given comparator, StartsWith by default.
                if (string.IsNullOrEmpty(pattern) || resourceID.Matches(pattern, comparator))
                {
                    resourceIDs.Add(resourceID);
                }
            }

            return resourceIDs;
        }

        public void RequestSave()
        {
            // Only sets a flag; the write happens on the next ServiceUpdate.
            m_saveManifest = true;
        }

        public void SetBlockingRequest(string resourceID)
        {
            // Has an effect only while a download for the ID is in flight, because the ID is
            // removed from m_resourcesRequested on success or failure.
            if (m_resourcesRequested.ContainsKey(resourceID))
            {
                m_webRequestService.SetBlockingRequest(m_resourcesRequested[resourceID]);
            }
        }

        public void CancelResourceRequest(string resourceID)
        {
            // Cancels the web request and forgets its id; does nothing when no request is in
            // flight.
            if (m_resourcesRequested.ContainsKey(resourceID))
            {
                m_webRequestService.CancelRequest(m_resourcesRequested[resourceID]);
                m_resourcesRequested.Remove(resourceID);
            }
        }

        // ------------------------------------------------------------------------------------------------
        // TEXT METHODS
        // ------------------------------------------------------------------------------------------------

        public void RequestTextFile(string resourceID, Action<string> callback)
        {
            // Checks in order: an unchanged cached file is read asynchronously; otherwise, before
            // Initialise enables downloads, the caller gets null; an unknown ID is logged and
            // answered with null; only a known ID is queued. The two null answers are given
            // synchronously and the other paths call back later.
            if (!TryLoadTextFile(resourceID, callback))
            {
                if (!m_tryToDownload)
                {
                    callback.SafeInvoke(null);
                }
                else if (!m_resourcesManifest.ContainsKey(resourceID))
                {
                    Debug.LogErrorFormat("Couldn't find resource {0} in manifest. Please add using AddResource()", resourceID);
                    callback.SafeInvoke(null);
                }
                else
                {
                    ResourceData resource = m_resourcesManifest[resourceID];
                    QueuedDownloadResource queuedDownload = new QueuedDownloadResource()
                    {
                        m_resourceData = resource,
                        m_callbackText = callback
                    };
                    // Repeated requests for the same ID are queued separately; the cache check in
                    // ProcessDownload serves the later ones from the file the first one wrote.
                    m_textToDownload.m_downloadList.Add(queuedDownload);
                }
            }
        }

        public void RequestJsonFile(string resourceID, Action<object> callback)
        {
            RequestTextFile(resourceID, (stringData) =>
            {
                // Null or empty text gives null; any other text is parsed with
                // Json.JsonWrapper.Deserialize.
                object jsonData = null;
                if (!string.IsNullOrEmpty(stringData))
                {
                    jsonData = Json.JsonWrapper.Deserialize(stringData);
                }
                callback.SafeInvoke(jsonData);
            });
        }

        public void RequestJsonDictionary(string resourceID, Action<Dictionary<string, object>> callback)
        {
            RequestJsonFile(resourceID, (jsonData) =>
            {
                Dictionary<string, object> jsonDictionary = null;
                // Null is passed straight on; any other parsed value is converted with
                // AsDictionary.
                if (jsonData != null)
                {
                    jsonDictionary = Json.JsonWrapper.AsDictionary(jsonData);
                }
                callback.SafeInvoke(jsonDictionary);
            });
        }

        // ------------------------------------------------------------------------------------------------
        // DATA METHODS
        // ------------------------------------------------------------------------------------------------

        public void RequestBinaryData(string resourceID, Action<byte[]> callback)
        {
            // Same order of checks as RequestTextFile, but the entry joins the binary queue and
            // its callback receives bytes.
            if (!TryLoadBinaryFile(resourceID, callback))
            {
                if (!m_tryToDownload)
                {
                    callback.SafeInvoke(null);
                }
                else if (!m_resourcesManifest.ContainsKey(resourceID))
                {
                    Debug.LogErrorFormat("Couldn't find resource {0} in manifest. Please add using AddResource()", resourceID);
                    callback.SafeInvoke(null);
                }
                else
                {
                    ResourceData resource = m_resourcesManifest[resourceID];
                    QueuedDownloadResource queuedDownload = new QueuedDownloadResource()
                    {
                        m_resourceData = resource,
                        m_callbackData = callback
                    };
                    m_dataToDownload.m_downloadList.Add(queuedDownload);
                }
            }
        }

        // ------------------------------------------------------------------------------------------------
        // TEXTURE METHODS
        // ------------------------------------------------------------------------------------------------

        public void RequestTexture2D(string resourceID, Action<Texture2D> callback)
        {
            // TryLoadTextureFile is tried first; otherwise the bytes come through
            // RequestBinaryData and are decoded here.
            if (!TryLoadTextureFile(resourceID, callback))
            {
                RequestBinaryData(resourceID, (data) =>
                {
                    Texture2D texture = new Texture2D(k_defaultTextureSize, k_defaultTextureSize);

                    // LoadImage decodes PNG or JPG bytes and resizes the 256 by 256 placeholder to
                    // the image size; it returns false for bytes it cannot decode, and the
                    // callback then gets null.
                    if (data != null && texture.LoadImage(data))
                    {
                        callback.SafeInvoke(texture);
                    }
                    else
                    {
                        Debug.Log("Could not create texture");
                        callback.SafeInvoke(null);
                    }
                });
            }
        }

        public void RequestNewSprite(string resourceID, Action<Sprite> callback)
        {
            RequestTexture2D(resourceID, (texture) =>
            {
                // A null texture, from a failed load or decode, is passed on as a null sprite.
                if (texture == null)
                {
                    callback.SafeInvoke(null);
                    return;
                }

                Rect rect = new Rect(0, 0, texture.width, texture.height);
                // The sprite covers the whole texture, and Vector2.zero puts its pivot at the
                // bottom-left corner rather than the centre.
                Sprite sprite = Sprite.Create(texture, rect, Vector2.zero);
                callback.SafeInvoke(sprite);
            });
        }

        // ------------------------------------------------------------------------------------------------
        // GENERAL PRIVATE METHODS
        // ------------------------------------------------------------------------------------------------

        public void LoadManifest(Dictionary<string, object> jsonData, Action callback = null)
        {
            // Starts as true so that a null manifest calls back at once; a non-null one holds the
            // callback until its resources and then its sub-manifests are done.
            bool callbackCalled = true;
            if (jsonData != null)
            {
                callbackCalled = false;

                // Resources go first, so this manifest's auto-downloads are settled before any of
                // its sub-manifests is queued.
                LoadResources(jsonData, () =>
                {
                    LoadManifests(jsonData, () =>
                    {
                        callback.SafeInvoke();
                    });
                });
            }

            if (callbackCalled)
            {
                callback.SafeInvoke();
            }
        }

        public void AddManifestListener(string manifestID, Action listener)
        {
            // Adds to any existing delegate for the ID; a missing or null slot is simply set.
            if (m_manifestChangeDelegates.ContainsKey(manifestID) && m_manifestChangeDelegates[manifestID] != null)
            {
                m_manifestChangeDelegates[manifestID] += listener;
            }
            else
            {
                m_manifestChangeDelegates[manifestID] = listener;
            }
        }

        public void RemoveManifestListener(string manifestID, Action listener)
        {
            if (m_manifestChangeDelegates.ContainsKey(manifestID) && m_manifestChangeDelegates[manifestID] != null)
            {
                // Removing the last listener leaves a null delegate in the dictionary, which
                // AddManifestListener treats as empty.
                m_manifestChangeDelegates[manifestID] -= listener;
            }
        }

        // ------------------------------------------------------------------------------------------------
        // MANIFEST PRIVATE METHODS
        // ------------------------------------------------------------------------------------------------

        private void LoadDownloadedManifest(Action callback)
        {
            // Reads both saved downloaded lists, then merges the bundled game and master cached
            // manifests. LoadCachedManifest returns true when it started no copy, and in that case
            // the steps here go on without waiting.
            bool loaded = true;

            LoadDownloadedManifest(k_downloadedManifestPath);
            LoadDownloadedManifest(k_gameDownloadedManifestPath);
            // Cached paths drop the .json extension, as Resources.Load expects, so these become
            // Cache/Manifest/DownloadedManifest and Cache/GameManifest/DownloadedManifest.
            string cachedMasterManifest = GetCachedPathFromID(k_downloadedManifestPath);
            string cachedGameManifest = GetCachedPathFromID(k_gameDownloadedManifestPath);

            loaded = LoadCachedManifest(cachedGameManifest, () =>
            {
                loaded = LoadCachedManifest(cachedMasterManifest, callback);
                // Writes the merged entries back to the cache, so the next start-up reads them
                // from disk.
                SaveDownloadedManifest();

                if (loaded)
                {
                    callback.SafeInvoke();
                }
            });

            if (loaded)
            {
                loaded = LoadCachedManifest(cachedMasterManifest, callback);
                SaveDownloadedManifest();
                if (loaded)
                {
                    callback.SafeInvoke();
                }
            }
        }

        private void LoadDownloadedManifest(string path)
        {
            // A missing file gives null and leaves the dictionary unchanged; entries read later
            // replace earlier ones with the same ID, so the game list, read second, overrides the
            // first.
            string downloadedManifest = FileSystem.ReadTextFile(path, FileSystem.Location.Cache);
            if (downloadedManifest != null)
            {
                ResourceData[] resourceArray = Json.JsonWrapper.AsArrayOfSerializables<ResourceData>(Json.JsonWrapper.Deserialize(downloadedManifest));
                foreach (ResourceData resource in resourceArray)
                {
                    DictionaryUtils.AddOrUpdate(m_downloadedResources, resource.m_id, resource);
                }
            }
        }

        /// <summary>
        /// Merges a manifest bundled under Resources into the downloaded list and copies each newer
        /// bundled file into the cache. Returns true when no copy was started, meaning the callback
        /// is not called here; false means the callback runs when the counter reaches the entry
        /// count.
        /// </summary>
        private bool LoadCachedManifest(string path, Action callback)
        {
            bool isCallbackCalled = true;
            TextAsset cachedManifest = Resources.Load<TextAsset>(path);
            if (cachedManifest != null)
            {
                ResourceData[] resourceArray = Json.JsonWrapper.AsArrayOfSerializables<ResourceData>(Json.JsonWrapper.ParseJsonFromTextAsset(cachedManifest));
                // The counter first counts each entry as done, steps back one for each copy
                // started and rises again as each copy finishes. With 4 entries of which 2 are
                // copied and both copies finish after the loop, it stands at 2 after the loop, and
                // the second completion brings it to 4 and fires the callback.
                int loadedResources = 0;
                int resourcesToLoad = resourceArray.Length;
                foreach (ResourceData resource in resourceArray)
                {
                    loadedResources++;

                    // An entry is taken when it is unknown or when IsResourceExpired finds the
                    // saved one older or its file missing.
                    if (!m_downloadedResources.ContainsKey(resource.m_id) || IsResourceExpired(m_downloadedResources[resource.m_id], resource))
                    {
                        DictionaryUtils.AddOrUpdate(m_downloadedResources, resource.m_id, resource);

                        string cachedPath = GetCachedPathFromID(resource.m_id);
                        // The bundled copy is loaded as a TextAsset and its text is written, so
                        // only text content is copied this way.
                        TextAsset cachedFile = Resources.Load<TextAsset>(cachedPath);
                        if (cachedFile != null)
                        {
                            isCallbackCalled = false;
                            loadedResources--;
                            FileSystem.WriteTextFileAsync(cachedFile.text,
                                resource.m_id,
                                FileSystem.Location.Cache,
                                () =>
                                {
                                    loadedResources++;
                                    if (loadedResources == resourcesToLoad)
                                    {
                                        callback.SafeInvoke();
                                    }
                                });
                        }
                    }
                }
            }
            return isCallbackCalled;
        }

        private void SaveDownloadedManifest()
        {
            // An empty list deletes the saved file instead of writing an empty array.
            if (m_downloadedResources.Count == 0)
            {
                FileSystem.DeleteFile(k_downloadedManifestPath, FileSystem.Location.Cache);
            }
            else
            {
                int resourceIndex = 0;
                object[] serializableArray = Json.JsonWrapper.CreateJsonArray(m_downloadedResources.Count);
                foreach (KeyValuePair<string, ResourceData> resourcePair in m_downloadedResources)
                {
                    serializableArray[resourceIndex++] = resourcePair.Value.Serialize();
                }

                FileSystem.WriteTextFile(Json.JsonWrapper.Serialize(serializableArray), k_downloadedManifestPath, FileSystem.Location.Cache);
            }
        }

        // ------------------------------------------------------------------------------------------------
        // RESOURCE PRIVATE METHODS
        // ------------------------------------------------------------------------------------------------

        private bool TryLoadTextFile(string resourceID, Action<string> callback)
        {
            bool result = false;
            // A cached file counts only when HasResourceChanged is false, which needs matching
            // entries in both dictionaries; a file on disk with no downloaded record is ignored
            // and fetched again.
            if (FileSystem.DoesFileExist(resourceID, FileSystem.Location.Cache) && !HasResourceChanged(resourceID))
            {
                FileSystem.ReadTextFileAsync(resourceID, FileSystem.Location.Cache, (stringData) =>
                {
                    callback.SafeInvoke(stringData);
                });

                // True means the read has started, not finished; the callback arrives when
                // ReadTextFileAsync completes.
                result = true;
            }

            return result;
        }

        private bool TryLoadBinaryFile(string resourceID, Action<byte[]> callback)
        {
            bool result = false;
            // Same rule as TryLoadTextFile, but reads the file's raw bytes.
            if (FileSystem.DoesFileExist(resourceID, FileSystem.Location.Cache) && !HasResourceChanged(resourceID))
            {
                FileSystem.ReadBinaryFileAsync(resourceID, FileSystem.Location.Cache, (data) =>
                {
                    callback.SafeInvoke(data);
                });

                result = true;
            }

            return result;
        }

        private bool TryLoadTextureFile(string resourceID, Action<Texture2D> callback)
        {
            bool result = false;
            if (!FileSystem.DoesFileExist(resourceID, FileSystem.Location.Cache) && !HasResourceChanged(resourceID))
            {
                string cachedPath = GetCachedPathFromID(resourceID);
                // Resources.Load needs the path without extension, which GetCachedPathFromID
                // supplies.
                Texture2D texture = Resources.Load<Texture2D>(cachedPath);

                if (texture != null)
                {
                    result = true;
                    callback.SafeInvoke(texture);
                }
            }

            return result;
        }

        private string GetCachedPathFromID(string resourceID)
        {
            string withoutExtension = Path.ChangeExtension(resourceID, null);
            return string.Format(k_cachedDataPath, withoutExtension);
        }

        private static bool IsValidResourceID(string resourceID)
        {
            // Rejects null, rooted paths and any segment that is exactly .., splitting on both
            // kinds of slash; a/../b is refused, while a/..b passes because its segment is ..b.
            if (resourceID == null || Path.IsPathRooted(resourceID))
            {
                return false;
            }

            foreach (string segment in resourceID.Split('/', '\\'))
            {
                if (segment == "..")
                {
                    return false;
                }
            }

            return true;
        }

        // ------------------------------------------------------------------------------------------------
        // RESOURCES PRIVATE METHODS
        // ------------------------------------------------------------------------------------------------

        private void LoadResources(Dictionary<string, object> jsonData, Action callback = null)
        {
            // Each entry replaces any manifest entry with the same ID. Entries flagged
            // AutoDownload go through AutoDownload, and the callback waits for all of them: with 3
            // flagged entries it fires on the third completion.
            bool callbackCalled = true;


            if (jsonData != null && jsonData.ContainsKey(k_keyResources))
            {
                List<ResourceData> autoDownload = new List<ResourceData>();
                ResourceData[] resourceArray = Json.JsonWrapper.AsArrayOfSerializables<ResourceData>(Json.JsonWrapper.GetValue(jsonData, k_keyResources));

                foreach (ResourceData resource in resourceArray)
                {
                    DictionaryUtils.AddOrUpdate(m_resourcesManifest, resource.m_id, resource);
                    if (resource.m_autoDownload)
                    {
                        autoDownload.Add(resource);
                    }
                }

                if (autoDownload.Count > 0)
                {
                    callbackCalled = false;
                    int resourceLoaded = 0;
                    foreach (ResourceData resource in autoDownload)
                    {
                        AutoDownload(resource, () =>
                        {
                            resourceLoaded++;
                            if (resourceLoaded == autoDownload.Count)
                            {
                                callback.SafeInvoke();
                            }
                        });
                    }
                }
            }

            if (callbackCalled)
            {
                callback.SafeInvoke();
            }
        }

        private void LoadManifests(Dictionary<string, object> jsonData, Action callback = null)
        {
            // Each listed manifest is queued with its position, counted from 1, and the batch
            // size, and all share the callback, which only the last one runs after it loads; with
            // 3 manifests the entries get indexes 1, 2 and 3.
            bool callbackCalled = true;

            if (jsonData != null && jsonData.ContainsKey(k_keyManifests))
            {
                ResourceData[] resourceArray = Json.JsonWrapper.AsArrayOfSerializables<ResourceData>(Json.JsonWrapper.GetValue(jsonData, k_keyManifests));

                int index = 1;
                foreach (ResourceData resource in resourceArray)
                {
                    callbackCalled = false;
                    QueuedDownloadResource queuedDownload = new QueuedDownloadResource()
                    {
                        m_resourceData = resource,
                        m_batchAmount = resourceArray.Length,
                        m_index = index++,
                        m_callback = callback,
                        m_retryAmount = k_retryAmount
                    };

                    if (resource.m_masterManifest)
                    {
                        // A master manifest in the batch marks the service as not downloaded until
                        // UpdateManifestDownloads has read it.
                        m_manifestDownloaded = false;
                    }

                    m_manifestsToDownload.m_downloadList.Add(queuedDownload);
                }
            }

            if (callbackCalled)
            {
                callback.SafeInvoke();
            }
        }

        private bool HasResourceChanged(string resourceID)
        {
            // Defaults to changed, so a resource missing from either dictionary is fetched again.
            // With both present, a different URL or checksum, or a saved date earlier than the
            // manifest date, counts as changed; a saved date later than the manifest's does not.
            bool result = true;

            ResourceData manifestResource = DictionaryUtils.GetValueOrDefault(m_resourcesManifest, resourceID, null);
            ResourceData downloadedResource = DictionaryUtils.GetValueOrDefault(m_downloadedResources, resourceID, null);

            if (manifestResource != null && downloadedResource != null)
            {
                result =
                    downloadedResource.m_url != manifestResource.m_url ||
                    downloadedResource.m_date < manifestResource.m_date ||
                    downloadedResource.m_checksum != manifestResource.m_checksum;
            }

            return result;
        }

        private bool IsResourceExpired(ResourceData downloadedResource, ResourceData newResource)
        {
            // True when either entry is null, when the saved date is earlier than the new one, or
            // when the saved file is no longer in the cache.
            bool result = true;

            if (newResource != null && downloadedResource != null)
            {
                result = downloadedResource.m_date < newResource.m_date || !FileSystem.DoesFileExist(downloadedResource.m_id, FileSystem.Location.Cache);
            }

            return result;
        }

        private void AutoDownload(ResourceData resource, Action callback)
        {
            bool callbackCalled = false;
            // An already cached file is not fetched again, whatever its date.
            if (!FileSystem.DoesFileExist(resource.m_id, FileSystem.Location.Cache))
            {
                // Text is chosen by type text or a json ending, binary by type binary or a png or
                // jpg ending, with case-sensitive matching; any other entry calls back at once.
                // Only completion is reported, and the fetched content is discarded here.
                if (resource.m_type == k_resourceTypeText || resource.m_id.EndsWith(k_extensionJson))
                {
                    callbackCalled = true;
                    RequestTextFile(resource.m_id, (data) =>
                    {
                        callback.SafeInvoke();
                    });
                }
                else if (resource.m_type == k_resourceTypeBinary || resource.m_id.EndsWith(k_extensionPng) || resource.m_id.EndsWith(k_extensionJpg))
                {
                    callbackCalled = true;
                    RequestBinaryData(resource.m_id, (data) =>
                    {
                        callback.SafeInvoke();
                    });
                }
            }

            if (!callbackCalled)
            {
                callback.SafeInvoke();
            }
        }

        // ------------------------------------------------------------------------------------------------
        // DOWNLOAD PRIVATE METHODS
        // ------------------------------------------------------------------------------------------------

        private void UpdateManifestDownloads()
        {
            // Starts the head manifest only when no manifest is in flight.
            if (m_manifestsToDownload.m_downloadList.Count > 0 && !m_manifestsToDownload.m_downloading)
            {
                m_manifestsToDownload.m_downloading = true;

                QueuedDownloadResource resource = m_manifestsToDownload.m_downloadList[0];
                // The entry is registered before the request, so RequestTextFile finds its ID in
                // the manifest and can queue the text download.
                DictionaryUtils.AddOrUpdate(m_resourcesManifest, resource.m_resourceData.m_id, resource.m_resourceData);

                RequestJsonDictionary(resource.m_resourceData.m_id, (jsonManifest) =>
                {
                    // Cleared first, so that after a retry or after the removal below, the next
                    // ServiceUpdate can act.
                    m_manifestsToDownload.m_downloading = false;
                    bool masterManifestDownloaded = false;
                    
                    if (resource.m_resourceData.m_masterManifest)
                    {
                        if (jsonManifest == null)
                        {
                            // A failed master manifest stays at the head with one fewer retry and
                            // is requested again on a later update; other manifests, and a master
                            // with no retries left, fall through with null, which LoadManifest
                            // answers at once.
                            if (resource.m_retryAmount > 0)
                            {
                                m_manifestsToDownload.m_downloadList[0].m_retryAmount--; 
                                return;
                            }
                        }
                        else
                        {
                            masterManifestDownloaded = true;
                        }
                    }

                    // Removed before LoadManifest, because loading may add new sub-manifests to
                    // the end of this list.
                    m_manifestsToDownload.m_downloadList.RemoveAt(0);
                    LoadManifest(jsonManifest, () =>
                    {
                        // Only the last entry of a batch reports completion: with a batch of 3
                        // manifests, the shared callback, the master event and the listeners for
                        // that entry's ID run once, after index 3 has loaded.
                        if (resource.m_index == resource.m_batchAmount)
                        {
                            resource.m_callback.SafeInvoke();
                            if (masterManifestDownloaded)
                            {
                                m_manifestDownloaded = true;
                                OnMasterManifestUpdated.SafeInvoke();
                            }

                            if (m_manifestChangeDelegates.ContainsKey(resource.m_resourceData.m_id))
                            {
                                m_manifestChangeDelegates[resource.m_resourceData.m_id].SafeInvoke();
                            }
                        }
                    });
                });
            }
        }

        /// <summary>
        /// Moves a queue's head entry through the three steps the caller supplies: read from the
        /// cache, fetch, then write. m_downloading stays true until one of the completion paths
        /// clears it, which keeps ServiceUpdate from starting another entry of this queue.
        /// </summary>
        private void ProcessDownload(DownloadQueue downloadQueue, TryLoadFromFile tryLoadFromFile, RequestData requestData, WriteToFile writeToFile)
        {
            downloadQueue.m_downloading = true;
            QueuedDownloadResource resourceDownload = downloadQueue.m_downloadList[0];
            ResourceData resourceData = resourceDownload.m_resourceData;

            // IDs also serve as cache file paths, so an ID that is rooted or climbs out with .. is
            // dropped with a null answer and never read or written.
            if (!IsValidResourceID(resourceData.m_id))
            {
                Debug.LogErrorFormat("Invalid resource ID {0}, it must be a relative path inside the cache", resourceData.m_id);
                downloadQueue.m_downloading = false;
                downloadQueue.m_downloadList.RemoveAt(0);
                // Both callbacks are given the same result; text entries carry only a text
                // callback and data entries only a data callback.
                resourceDownload.m_callbackText.SafeInvoke(null);
                resourceDownload.m_callbackData.SafeInvoke(null);
                return;
            }

            // The cache is checked again because an earlier entry for the same ID may have written
            // the file while this one waited.
            bool readFile = tryLoadFromFile(resourceDownload, (stringData, data) =>
            {
                downloadQueue.m_downloading = false;
                downloadQueue.m_downloadList.RemoveAt(0);

                resourceDownload.m_callbackText.SafeInvoke(stringData);
                resourceDownload.m_callbackData.SafeInvoke(data);
            });

            if (!readFile)
            {
                int requestID = requestData(resourceData, (stringData, data) =>
                {
                    // The id mapping is dropped as soon as data arrives, but the entry leaves the
                    // queue only after the file write completes, so nothing else in this queue
                    // starts in the meantime.
                    m_resourcesRequested.Remove(resourceData.m_id);
                    writeToFile(stringData, data, resourceData.m_id, () =>
                    {
                        downloadQueue.m_downloading = false;
                        downloadQueue.m_downloadList.RemoveAt(0);
                        // Recording the resource lets later requests hit the cache and schedules a
                        // save of the downloaded list.
                        AddDownloadedResource(resourceData);

                        resourceDownload.m_callbackText.SafeInvoke(stringData);
                        resourceDownload.m_callbackData.SafeInvoke(data);
                    });
                }, () =>
                {
                    downloadQueue.m_downloading = false;
                    m_resourcesRequested.Remove(resourceData.m_id);
                    // On failure the entry stays at the head and is sent again on the next update;
                    // once its retries are used up it is removed and answered with null.
                    if (resourceDownload.m_retryAmount > 0)
                    {
                        downloadQueue.m_downloadList[0].m_retryAmount--;
                    }
                    else
                    {
                        downloadQueue.m_downloadList.RemoveAt(0);
                        resourceDownload.m_callbackText.SafeInvoke(null);
                        resourceDownload.m_callbackData.SafeInvoke(null);
                    }
                });

                DictionaryUtils.AddOrUpdate(m_resourcesRequested, resourceData.m_id, requestID);
            }
        }

        private void UpdateDataDownloads()
        {
            // Supplies the binary steps: cached bytes, RequestData on WebRequestService with the
            // entry's URL and checksum, and an asynchronous binary write; the text arguments are
            // always null.
            if (m_dataToDownload.m_downloadList.Count == 0 || m_dataToDownload.m_downloading)
            {
                return;
            }

            ProcessDownload(m_dataToDownload,
                (resource, readDataCallback) =>
                {
                    return TryLoadBinaryFile(resource.m_resourceData.m_id, (data) =>
                    {
                        readDataCallback(null, data);
                    });
                },
                (resource, callback, callbackError) =>
                {
                    return m_webRequestService.RequestData(resource.m_url, resource.m_checksum,
                        (data) =>
                        {
                            callback(null, data);
                        }, () =>
                        {
                            callbackError();
                        });
                },
                (stringData, data, filename, callback) =>
                {
                    FileSystem.WriteBinaryFileAsync(data, filename, FileSystem.Location.Cache, () =>
                    {
                        callback();
                    });
                });
        }

        private void UpdateTextDownloads()
        {
            // Supplies the text steps: the cached text file, RequestText with the entry's URL and
            // checksum, and an asynchronous text write; the byte arguments are always null.
            if (m_textToDownload.m_downloadList.Count == 0 || m_textToDownload.m_downloading)
            {
                return;
            }

            ProcessDownload(m_textToDownload,
                (resource, readDataCallback) =>
                {
                    return TryLoadTextFile(resource.m_resourceData.m_id, (stringData) =>
                    {
                        readDataCallback(stringData, null);
                    });
                },
                (resource, callback, callbackError) =>
                {
                    return m_webRequestService.RequestText(resource.m_url, resource.m_checksum,
                        (stringData) =>
                        {
                            callback(stringData, null);
                        }, () =>
                        {
                            callbackError();
                        });
                },
                (stringData, data, filename, callback) =>
                {
                    FileSystem.WriteTextFileAsync(stringData, filename, FileSystem.Location.Cache, () =>
                    {
                        callback();
                    });
                });
        }

        private void AddDownloadedResource(ResourceData resource)
        {
            // Records the resource as written to the cache.
            DictionaryUtils.AddOrUpdate(m_downloadedResources, resource.m_id, resource);

            DateTime currentTime = m_serverTimeService.GetCurrentTime();
            // A date already in the past is raised to the current server time, so an entry dated a
            // day ago is stored as now; the saved date is then not earlier than its manifest date,
            // and HasResourceChanged does not see it as outdated. A future date is kept as it is.
            if (resource.m_date < currentTime)
            {
                m_downloadedResources[resource.m_id].m_date = currentTime;
            }

            RequestSave();
        }
    }
}
