using System.Collections.Generic;

using CoreFramework.Json;

namespace FrameworkOverlay
{
    /// <summary>
    /// Contains stats about a game that a specific person has played
    /// </summary>
    public sealed class GameDetailData : ISerializable
    {
        // Keys
        // Not shortened because it is only sent to the server when queried for the stats of a friend
        private const string k_keyPlaytime = "Playtime";
        private const string k_keyAchievements = "Achievements";

        // Interface
        public string m_gameID = string.Empty;
        public string m_playTime { get; private set; }
        public List<int> m_achievementsUnlocked { get; private set; }
        public int m_score { get; private set; }

        public GameDetailData()
        {
            m_playTime = string.Empty;
            m_achievementsUnlocked = new List<int>();
            m_score = 0;
        }

        public object Serialize()
        {
            var gameDetailDictionary = new JsonDictionary
            {
                { k_keyPlaytime, m_playTime },
                { k_keyAchievements, JsonWrapper.SerializeListOfTypes<int>(m_achievementsUnlocked) }
            };
            return gameDetailDictionary;
        }

        public void Deserialize(object data)
        {
            var jsonData = JsonWrapper.AsDictionary(data);
            Deserialize(jsonData);
        }

        /// <summary>
        /// Deserializes the game detail.
        /// </summary>
        /// <param name="jsonData">Json data.</param>
        public void Deserialize(Dictionary<string, object> jsonData)
        {
            m_playTime = JsonWrapper.AsString(JsonWrapper.GetValueOrDefault(jsonData, k_keyPlaytime, string.Empty));
            if (jsonData.ContainsKey(k_keyAchievements))
            {
                m_achievementsUnlocked = JsonWrapper.AsList<int>(jsonData[k_keyAchievements]);
                m_score = m_achievementsUnlocked.Count;
            }
        }
    }
}
