namespace FrameworkOverlay
{
    /// <summary>
    /// The overlay's pages, the first one being where the overlay opens
    /// </summary>
    public enum PageType
    {
        Games,
        GameDetail,
        Friends,
        FriendProfile,
        Profile,
        Achievements,
        AchievementDetail
    }
}
