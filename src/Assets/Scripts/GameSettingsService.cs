/*
 * Holds the multiplayer reward, turn timer and AI move-limit values. The constructor sets
 * defaults, and LoadSettings overwrites each value with an integer from the settings dictionary
 * only when that value's key is present. Outside code can read each property but only this class
 * can set it.
 */
using System.Collections.Generic;
using CoreFramework;

namespace TelmeLor
{

    public sealed class GameSettingsService : FrameworkOverlay.SettingsService
    {

        /// <summary>
        /// Each key must match the settings data exactly. If a key is misspelt, the value is
        /// skipped and keeps its default.
        /// </summary>
        private const string k_keyMPRewardWin = "MPRewardWin";
        private const string k_keyMPRewardDraw = "MPRewardDraw";
        private const string k_keyMPRewardLose = "MPRewardLose";
        private const string k_keyMinTurnForRewards = "MinTurnForRewards";
        private const string k_keyMPTurnTimer = "MPTurnTimer";
        private const string k_keyMPMistakeTimer = "MPMistakeTimer";
        private const string k_keyAIMaxMoves = "AIMaxMoves";

        public int m_multiplayerRewardWin { get; private set; }
        public int m_multiplayerRewardDraw { get; private set; }
        public int m_multiplayerRewardLose { get; private set; }
        public int m_minTurnForRewards { get; private set; }

        public int m_multiplayerTurnTimer { get; private set; }
        public int m_multiplayerMistakeTimer { get; private set; }
        public int m_aiMaxMoves { get; private set; }

        /// <summary>
        /// These are the values in use before LoadSettings runs, and whenever a key is absent. For
        /// example, data holding only MPRewardWin = 30 leaves draw at 10 and lose at 5.
        /// </summary>
        public GameSettingsService()
        {
            m_multiplayerRewardWin = 20;
            m_multiplayerRewardDraw = 10;
            m_multiplayerRewardLose = 5;
            m_minTurnForRewards = 5;
            m_multiplayerTurnTimer = 10;
            m_multiplayerMistakeTimer = 5;
            m_aiMaxMoves = 3;
        }

        /// <summary>
        /// Each key is checked on its own, so partial data overrides only the keys it lists. A key
        /// that is absent keeps whatever value it held before, whether that is the default or a
        /// value from an earlier load.
        /// </summary>
        protected override void LoadSettings(Dictionary<string, object> jsonData)
        {
            if (jsonData.ContainsKey(k_keyMPRewardWin))
            {
                m_multiplayerRewardWin = DictionaryUtils.GetInt(jsonData, k_keyMPRewardWin);
            }
            if (jsonData.ContainsKey(k_keyMPRewardDraw))
            {
                m_multiplayerRewardDraw = DictionaryUtils.GetInt(jsonData, k_keyMPRewardDraw);
            }
            if (jsonData.ContainsKey(k_keyMPRewardLose))
            {
                m_multiplayerRewardLose = DictionaryUtils.GetInt(jsonData, k_keyMPRewardLose);
            }
            if (jsonData.ContainsKey(k_keyMinTurnForRewards))
            {
                m_minTurnForRewards = DictionaryUtils.GetInt(jsonData, k_keyMinTurnForRewards);
            }
            if (jsonData.ContainsKey(k_keyMPTurnTimer))
            {
                m_multiplayerTurnTimer = DictionaryUtils.GetInt(jsonData, k_keyMPTurnTimer);
            }
            if (jsonData.ContainsKey(k_keyMPMistakeTimer))
            {
                m_multiplayerMistakeTimer = DictionaryUtils.GetInt(jsonData, k_keyMPMistakeTimer);
            }
            if (jsonData.ContainsKey(k_keyAIMaxMoves))
            {
                m_aiMaxMoves = DictionaryUtils.GetInt(jsonData, k_keyAIMaxMoves);
            }
        }
    }
}
