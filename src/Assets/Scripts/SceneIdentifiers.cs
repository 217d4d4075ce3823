namespace TelmeLor
{
	/// <summary>
	/// Names of the game's scenes
	/// </summary>
	public static class SceneIdentifiers
	{
		public const string k_mainMenu = "MainMenu";
		public const string k_theme = "Theme";
		public const string k_linkPix = "LinkPix";
		public const string k_shop = "Shop";
	}
}
