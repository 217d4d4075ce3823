/*
 * Achievement toast that fills the points, name, description and optional picture from
 * AchievementData. It plays its Present animation, waits two seconds once presented, then
 * dismisses with its Dismiss animation.
 */
using CoreFramework;
using TMPro;
using UnityEngine;
using System.Collections;


namespace FrameworkOverlay
{
    public sealed class ToastAchievement : PopupView
    {
        [SerializeField]
        private ImageDownloadComponent m_picture = null;
        [SerializeField]
        private TextMeshProUGUI m_achievementPoints = null;
        [SerializeField]
        private Animator m_animator = null;
        private const string k_animationPresent = "Present";
        private const string k_animationDismiss = "Dismiss";

        private const float k_displayedTime = 2.0f;
        /// <summary>
        /// A reward of 50 shows as "+50 AP".
        /// </summary>
        private const string k_pointsTextFormat = "+{0} AP";

        protected override void InitialiseInternal()
        {
            // Hooked once at initialisation, so each presentation starts its own two-second wait
            // before RequestDismiss.
            OnPopupPresented += (PopupView popup) => {
                GlobalDirector.WaitFor(k_displayedTime, () =>
                {
                    RequestDismiss();
                });
            };
        }

        protected override IEnumerator Presenting()
        {
            yield return m_animator.PlayAnimation(k_animationPresent);
        }

        protected override IEnumerator Dismissing()
        { 
            yield return m_animator.PlayAnimation(k_animationDismiss);   
        }

        public void Initialise(AchievementData achievementData)
        {
            m_achievementPoints.SafeText(string.Format(k_pointsTextFormat, achievementData.m_rewardAmount));
            // Name and description IDs are looked up in the "GameAchievements" text table.
            SetHeaderText(m_localisationService.GetText("GameAchievements", achievementData.m_nameID));
            SetBodyText(m_localisationService.GetText("GameAchievements", achievementData.m_descriptionID));
            // The picture is optional, so a toast without a downloader still shows its text.
            if (m_picture != null)
            {
                m_picture.Initialise(achievementData.m_pictureID);
            }
        }
    }
}
