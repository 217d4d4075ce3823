/*
 * Drives the achievement detail page. The AchievementModel passed as page data is drawn by the
 * view's achievement item on each refresh, and the back button returns to the achievements list.
 */
using System;

using CoreFramework;

namespace FrameworkOverlay
{
    public sealed class AchievementDetailPageController : PageController
    {
        private AchievementDetailPageView m_achievementDetailPageView;
        private AchievementModel m_achievement;

        public AchievementDetailPageController(LocalDirector localDirector, PageView pageView) : base(localDirector, pageView)
        {
            // Null if the given view is not an AchievementDetailPageView.
            m_achievementDetailPageView = pageView as AchievementDetailPageView;
        }

        public override void SetPageData(object data)
        {
            // Any other data type leaves the model null. OverlayLocalDirector sets the data just
            // before asking the page to show.
            m_achievement = data as AchievementModel;
        }

        protected override void InitialiseInternal(Action callback)
        {
            callback.SafeInvoke();
        }

        protected override void RefreshInternal(Action callback)
        {
            m_achievementDetailPageView.m_achievementItem.Initialise(m_achievement);
            callback.SafeInvoke();
        }

        protected override void OnBackButtonPressed()
        {
            m_overlayDirector.RequestPageChange(PageType.Achievements);
        }
    }
}
