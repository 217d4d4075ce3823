namespace TelmeLor
{
    /// <summary>
    /// The game's scenes, by the names SceneService loads them with
    /// </summary>
    public enum GameScenes
    {
        Undefined,
        MainMenu,
        Theme,
        LinkPix,
        Shop
    }
}
