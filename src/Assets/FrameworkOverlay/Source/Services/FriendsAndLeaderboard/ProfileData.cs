/*
 * Holds one player's profile: identifiers, display and external names, a state taken from server
 * tags, per-game details with their summed score, and picture sprites downloaded on demand.
 * Serialize and Deserialize convert it to and from a JSON dictionary keyed by the k_key constants,
 * with the game list keyed by game ID. Picture downloads go through ResourceDownloaderService and
 * are cached on the instance. AddGame, ClearGames and Deserialize keep m_overallScore equal to the
 * sum of the game scores.
 */
using System;

using System.Collections.Generic;

using CoreFramework;

using CoreFramework.Json;

using UnityEngine;

namespace FrameworkOverlay
{
    public sealed class ProfileData : ISerializable
    {
        private const string k_defaultProfilePicture = "ProfilePictures/Default.png";
        private const string k_keyPlayfabID = "PlayfabID";
        private const string k_keyFacebookID = "FBID";
        private const string k_keyFacebookName = "FBName";
        private const string k_keyDisplayName = "Name";
        private const string k_keyPictureID = "Picture";
        private const string k_keyGameList = "GameList";
        private const string k_keyTags = "Tags";
        private const string k_keyLastRetrieved = "LastRetrieved";
        public bool m_isPlayer = false;
        public string m_playfabID = string.Empty;
        public string m_displayName = string.Empty;
        public string m_pictureID = k_defaultProfilePicture;
        public DateTime m_lastRetrieved = DateTime.MinValue;

        /// <summary>
        /// A new profile has empty names and IDs, no cached external picture, no tags (so the state
        /// is k_none), and no games with a score of 0.
        /// </summary>
        public ProfileData()
        {
            m_state = string.Empty;
            m_facebookName = string.Empty;
            m_facebookID = string.Empty;
            SetFacebookData(string.Empty, string.Empty);
            SetTags(new List<string>());
            m_gamesDetail = new List<GameDetailData>();
            m_overallScore = 0;
        }

        public Sprite m_profilePicture { get; private set; }

        public List<string> m_tags { get; private set; }

        public string m_state { get; private set; }

        public string m_facebookID { get; private set; }

        public string m_facebookName { get; private set; }

        public Sprite m_facebookPicture { get; private set; }

        public List<GameDetailData> m_gamesDetail { get; private set; }

        public int m_overallScore { get; private set; }

        /// <summary>
        /// The order of preference is a non-empty m_facebookName, then a non-empty m_displayName,
        /// then m_playfabID. Example: an empty external name with display name "N1" gives "N1"; if
        /// both are empty, the ID is returned.
        /// </summary>
        public string GetDisplayName()
        {
            string name = m_displayName;
            if (!string.IsNullOrEmpty(m_facebookName))
            {
                name = m_facebookName;
            }
            else if (string.IsNullOrEmpty(name))
            {
                name = m_playfabID;
            }

            return name;
        }

        /// <summary>
        /// When m_facebookID is non-empty, the external picture is used and cached in
        /// m_facebookPicture; otherwise m_pictureID is downloaded and cached in m_profilePicture. A
        /// cached sprite is returned at once, but a null result is not cached, so the next call
        /// downloads again.
        /// </summary>
        public void RetrieveProfilePicture(Action<Sprite> callback)
        {
            // Retrieve profile picture sprite
            ResourceDownloaderService resourceDownloader = GlobalDirector.Service<ResourceDownloaderService>();
            if (!string.IsNullOrEmpty(m_facebookID))
            {
                if (m_facebookPicture == null)
                {
                    FacebookService facebookService = GlobalDirector.Service<FacebookService>();
                    string facebookPictureID = facebookService.CachePictureID(m_facebookID);
                    resourceDownloader.RequestNewSprite(facebookPictureID, (Sprite sprite) =>
                    {
                        m_facebookPicture = sprite;
                        callback.SafeInvoke(m_facebookPicture);
                    });
                }
                else
                {
                    callback.SafeInvoke(m_facebookPicture);
                }
            }
            else
            {
                if (m_profilePicture == null)
                {
                    resourceDownloader.RequestNewSprite(m_pictureID, (Sprite sprite) =>
                    {
                        m_profilePicture = sprite;
                        callback.SafeInvoke(m_profilePicture);
                    });
                }
                else
                {
                    callback.SafeInvoke(m_profilePicture);
                }
            }
        }

        /// <summary>
        /// A null argument leaves that field unchanged. A non-empty ID starts a picture download
        /// and the callback waits for it. An empty ID clears the cached external picture and calls
        /// back at once, and so does a null ID.
        /// </summary>
        public void SetFacebookData(string facebookID,
                                    string facebookName,
                                    Action callback = null)
        {
            if (facebookName != null)
            {
                m_facebookName = facebookName;
            }

            if (facebookID != null)
            {
                m_facebookID = facebookID;

                // Retrieve profile picture sprite
                if (facebookID != string.Empty)
                {
                    FacebookService facebookService = GlobalDirector.Service<FacebookService>();
                    string facebookPictureID = facebookService.CachePictureID(facebookID);
                    GlobalDirector.Service<ResourceDownloaderService>().RequestNewSprite(facebookPictureID, (Sprite sprite) =>
                    {
                        m_facebookPicture = sprite;
                        callback.SafeInvoke();
                    });
                }
                else
                {
                    m_facebookPicture = null;
                    callback.SafeInvoke();
                }
            }
            else
            {
                callback.SafeInvoke();
            }
        }

        /// <summary>
        /// The state becomes the first tag found in k_serverTags, or k_none if no tag matches, and
        /// a null list is replaced with an empty one. The caller's list is stored as is, not
        /// copied.
        /// </summary>
        public void SetTags(List<string> tags)
        {
            m_state = ProfileStates.k_none;
            m_tags = tags ?? new List<string>();
            foreach (string tag in m_tags)
            {
                if (ProfileStates.k_serverTags.Contains(tag))
                {
                    m_state = tag;
                    break;
                }
            }
        }

        public bool IsPlaying(string gameID)
        {
            bool isPlaying = false;
            foreach (GameDetailData gameDetailData in m_gamesDetail)
            {
                if (gameDetailData.m_gameID == gameID)
                {
                    isPlaying = true;
                    break;
                }
            }
            return isPlaying;
        }

        public object Serialize()
        {
            JsonDictionary jsonDictionary = new JsonDictionary
            {
                { k_keyPlayfabID, m_playfabID },
                { k_keyDisplayName, m_displayName },
                { k_keyTags, JsonWrapper.SerializeListOfTypes(m_tags) },
                { k_keyPictureID, m_pictureID },
                { k_keyLastRetrieved, m_lastRetrieved }
            };

            // The external ID and name are written only when non-empty, so on reading such data
            // Deserialize keeps its current values for them.
            if (!string.IsNullOrEmpty(m_facebookID))
            {
                jsonDictionary.Add(k_keyFacebookID, m_facebookID);
            }

            if (!string.IsNullOrEmpty(m_facebookName))
            {
                jsonDictionary.Add(k_keyFacebookName, m_facebookName);
            }

            JsonDictionary gameDataDictionary = new JsonDictionary();
            foreach (GameDetailData gameDetail in m_gamesDetail)
            {
                // Each game is stored under its m_gameID, which AddGame restores from the key on
                // reading.
                gameDataDictionary.Add(gameDetail.m_gameID, gameDetail.Serialize());
            }
            jsonDictionary.Add(k_keyGameList, gameDataDictionary);

            return jsonDictionary;
        }

        public void Deserialize(object data)
        {
            Dictionary<string, object> dataDictionary = data.AsDictionary();
            // A missing key falls back to the field's current value, so deserializing partial data
            // keeps what the instance already had.
            m_playfabID = dataDictionary.GetValueOrDefault(k_keyPlayfabID, m_playfabID).AsString();
            m_facebookID = dataDictionary.GetValueOrDefault(k_keyFacebookID, m_facebookID).AsString();
            m_facebookName = dataDictionary.GetValueOrDefault(k_keyFacebookName, m_facebookName).AsString();
            m_displayName = dataDictionary.GetValueOrDefault(k_keyDisplayName, m_displayName).AsString();
            m_pictureID = dataDictionary.GetValueOrDefault(k_keyPictureID, m_pictureID).AsString();
            // Tags and state change only when the key is present.
            if (dataDictionary.ContainsKey(k_keyTags))
            {
                List<string> tags = dataDictionary.GetValue(k_keyTags).AsList<string>();
                SetTags(tags);
            }

            if (dataDictionary.ContainsKey(k_keyLastRetrieved))
            {
                m_lastRetrieved = dataDictionary.GetDateTime(k_keyLastRetrieved);
            }

            // Games are always cleared and rebuilt, even when the key is absent, so the summed
            // score matches the new list. For example, two entries with scores 3 and 4 give an
            // m_overallScore of 7.
            m_overallScore = 0;
            m_gamesDetail.Clear();
            if (dataDictionary.ContainsKey(k_keyGameList))
            {
                Dictionary<string, object> gamesDetailDictionary = dataDictionary[k_keyGameList].AsDictionary();
                foreach (var gamePair in gamesDetailDictionary)
                {
                    AddGame(gamePair.Key, gamePair.Value.AsDictionary());
                }
            }
        }

        public void ClearGames()
        {
            m_overallScore = 0;
            m_gamesDetail.Clear();
        }

        public void AddGame(string gameID, Dictionary<string, object> jsonData)
        {
            GameDetailData gameDetailData = new GameDetailData();
            gameDetailData.Deserialize(jsonData);
            // The ID is set after Deserialize, so the dictionary key overrides whatever jsonData
            // set.
            gameDetailData.m_gameID = gameID;
            m_gamesDetail.Add(gameDetailData);
            m_overallScore += gameDetailData.m_score;
        }
    }
}
