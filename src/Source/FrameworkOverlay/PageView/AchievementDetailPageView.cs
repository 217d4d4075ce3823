namespace FrameworkOverlay
{
    /// <summary>
    /// Presents one achievement of the achievements page
    /// </summary>
    public sealed class AchievementDetailPageView : PageView
    {
        public AchievementItemView m_achievementItem = null;
    }
}
