/*
 * Holds one achievement read from metadata. Deserialize fills every field except m_id from a JSON
 * dictionary. The index, game, event, name, description and picture keys are read with GetValue,
 * while the value string, value int, repetition count and reward are optional and take defaults.
 * AchievementModel orders achievements by m_gameID, then m_index, and reads m_repetition and
 * m_valueInt to choose how progress is measured.
 */
using System.Collections.Generic;

using CoreFramework;
using CoreFramework.Json;

namespace FrameworkOverlay
{
    /// <summary>
    /// An achievement of a game: the event that advances it (with its value), how many times it must happen and its reward
    /// </summary>
    public sealed class AchievementData : IMetaDataSerializable
    {
        /// <summary>
        /// Keys of one achievement's entry in its metadata file.
        /// </summary>
        private const string k_keyIndex = "Index";
        private const string k_keyGameID = "GameID";
        private const string k_keyEvent = "Event";
        private const string k_keyValueString = "ValueString";
        private const string k_keyValueInt = "ValueInt";
        private const string k_keyRepetition = "Repetition";
        private const string k_keyRewardAmount = "RewardAmount";
        private const string k_keyNameID = "NameID";
        private const string k_keyDescriptionID = "DescriptionID";
        private const string k_keyPictureID = "PictureID";

        /// <summary>
        /// Not read by Deserialize; it is the only property with a public setter, so its value is
        /// set from outside this class.
        /// </summary>
        public string m_id { get; set; }
        public int m_index { get; private set; }
        public string m_gameID { get; private set; }
        public string m_event { get; private set; }
        public string m_valueString { get; private set; }
        public int m_valueInt { get; private set; }
        public int m_repetition { get; private set; }
        public int m_rewardAmount { get; private set; }
        public string m_nameID { get; private set; }
        public string m_descriptionID { get; private set; }
        public string m_pictureID { get; private set; }

        public object Serialize()
        {
            return null;
        }

        public void Deserialize(object data)
        {
            Dictionary<string, object> dataDictionary = data.AsDictionary();
            m_index = dataDictionary.GetValue(k_keyIndex).AsInt();
            m_gameID = dataDictionary.GetValue(k_keyGameID).AsString();
            m_event = dataDictionary.GetValue(k_keyEvent).AsString();
            m_valueString = JsonWrapper.GetValueOrDefault(dataDictionary, k_keyValueString, string.Empty).AsString();
            m_valueInt = JsonWrapper.GetValueOrDefault(dataDictionary, k_keyValueInt, 0).AsInt();
            // A missing Repetition means the event has to happen once. If ValueInt is also set,
            // for example to 50, AchievementModel measures a locked achievement's progress by
            // value, so a current value of 20 shows 40%.
            m_repetition = JsonWrapper.GetValueOrDefault(dataDictionary, k_keyRepetition, 1).AsInt();
            // A missing RewardAmount gives 0, which AchievementItemView shows as +0 AP.
            m_rewardAmount = JsonWrapper.GetValueOrDefault(dataDictionary, k_keyRewardAmount, 0).AsInt();
            m_nameID = dataDictionary.GetValue(k_keyNameID).AsString();
            m_descriptionID = dataDictionary.GetValue(k_keyDescriptionID).AsString();
            m_pictureID = dataDictionary.GetValue(k_keyPictureID).AsString();
        }
    }
}
