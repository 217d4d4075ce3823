using System;

namespace FrameworkOverlay
{
    /// <summary>
    /// The player's progress on an achievement, ordered by game then index
    /// </summary>
    public sealed class AchievementModel : IComparable<AchievementModel>
    {
        public AchievementData m_achievementData { get; private set; }
        public bool m_unlocked;
        public int m_currentRepetitions;
        public int m_currentValue;

        public void SetData(AchievementData data)
        {
            m_achievementData = data;
        }

        /// <summary>
        /// From 0 to 100: the value reached for a one-time achievement on a value, else the repetitions done
        /// </summary>
        public float GetProgressPercentage()
        {
            if (!m_unlocked && m_achievementData.m_repetition == 1 && m_achievementData.m_valueInt > 0)
            {
                return 100.0f * m_currentValue / m_achievementData.m_valueInt;
            }

            return 100.0f * m_currentRepetitions / m_achievementData.m_repetition;
        }

        public int CompareTo(AchievementModel other)
        {
            int gameOrder = string.CompareOrdinal(m_achievementData.m_gameID, other.m_achievementData.m_gameID);
            return gameOrder != 0 ? gameOrder : m_achievementData.m_index.CompareTo(other.m_achievementData.m_index);
        }
    }
}
