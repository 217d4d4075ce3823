namespace FrameworkOverlay
{
    /// <summary>
    /// Outcome of changing the player's profile picture
    /// </summary>
    public enum ProfilePictureResult
    {
        Success,
        Error
    }
}
