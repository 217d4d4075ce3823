namespace FrameworkOverlay
{
	/// <summary>
	/// Identifiers of the sound effects and music
	/// </summary>
	public static class AudioIdentifiers
	{
		public const string k_buttonPressed = "ButtonPressed";
		public const string k_enterMenu = "EnterMenu";
		public const string k_exitMenu = "ExitMenu";
		public const string k_completePuzzle = "CompletePuzzle";
		public const string k_musicMainMenu = "MusicMainMenu";
	}
}
