namespace FrameworkOverlay
{
    /// <summary>
    /// Kinds of local notification: the app's retention reminders and gameplay timers
    /// </summary>
    public enum NotificationType
    {
        App,
        Timer
    }
}
