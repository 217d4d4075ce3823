/*
 * Fills one achievement's row from an AchievementModel: localised name and description,
 * whole-number progress, reward amount, picture and lock marker. OnPressed, the row's press
 * handler, plays the button sound and hands the model from the last Initialise to the OnSelected
 * listeners.
 */
using System;

using CoreFramework;

using TMPro;

using UnityEngine;

namespace FrameworkOverlay
{
    /// <summary>
    /// An achievement in a list: its name, description, picture, progress, reward and lock
    /// </summary>
    public class AchievementItemView : MonoBehaviour
    {
        /// <summary>
        /// Localisation category under which the name and description ids are looked up.
        /// </summary>
        private const string k_category = "GameAchievements";
        private const string k_progressFormat = "{0}%";
        private const string k_rewardFormat = "+{0} AP";

        [SerializeField]
        private TextMeshProUGUI m_name = null;

        [SerializeField]
        private TextMeshProUGUI m_description = null;

        [SerializeField]
        private TextMeshProUGUI m_progress = null;

        [SerializeField]
        private TextMeshProUGUI m_reward = null;

        [SerializeField]
        private ImageDownloadComponent m_picture = null;

        [SerializeField]
        private GameObject m_lockedObject = null;

        private AchievementModel m_achievement;

        public event Action<AchievementModel> OnSelected;

        public void Initialise(AchievementModel achievement)
        {
            m_achievement = achievement;
            AchievementData data = achievement.m_achievementData;
            LocalisationService localisationService = GlobalDirector.Service<LocalisationService>();

            m_name.SafeText(localisationService.GetText(k_category, data.m_nameID));
            m_description.SafeText(localisationService.GetText(k_category, data.m_descriptionID));
            // Progress is floored, so 66.7 shows as 66%.
            m_progress.SafeText(string.Format(k_progressFormat, Mathf.FloorToInt(achievement.GetProgressPercentage())));
            // A reward of 25 shows as +25 AP.
            m_reward.SafeText(string.Format(k_rewardFormat, data.m_rewardAmount));
            m_picture.Initialise(data.m_pictureID);
            // The lock marker stays visible until the achievement is unlocked.
            m_lockedObject.SafeSetActive(!achievement.m_unlocked);
        }

        public void OnPressed()
        {
            GlobalDirector.Service<AudioService>().PlaySFX(AudioIdentifiers.k_buttonPressed);
            OnSelected.SafeInvoke(m_achievement);
        }
    }
}
