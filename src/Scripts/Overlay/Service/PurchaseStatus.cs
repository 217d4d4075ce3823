namespace FrameworkOverlay
{
    /// <summary>
    /// The outcome of an in-app purchase
    /// </summary>
    public enum PurchaseStatus
    {
        Success,
        Failed,
        InvalidReceipt,
        NotInitialised,
        Unknown
    }
}
