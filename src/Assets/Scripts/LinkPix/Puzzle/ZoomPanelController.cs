namespace LinkPix
{
    /// <summary>
    /// The zoom panel of the puzzle screen: PuzzleController keeps a field of this type but drives the slider itself
    /// </summary>
    public sealed class ZoomPanelController
    {
    }
}
