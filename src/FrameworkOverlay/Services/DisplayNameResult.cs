namespace FrameworkOverlay
{
    /// <summary>
    /// Outcome of changing the player's display name
    /// </summary>
    public enum DisplayNameResult
    {
        Success,
        Error
    }
}
