namespace FrameworkOverlay
{
	/// <summary>
	/// Types and data keys of the messages players send each other
	/// </summary>
	public static class UserMessageIdentifiers
	{
		public const string k_typeInvite = "GameInvite";
		public const string k_keyGameID = "GameID";
	}
}
