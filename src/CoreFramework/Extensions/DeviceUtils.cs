namespace CoreFramework
{
	/// <summary>
	/// Facts about the device the game runs on
	/// </summary>
	public static class DeviceUtils
	{
		public const string k_keyStoreAmazon = "Amazon";
		public const string k_keyStoreGoogle = "Google";

		public static bool IsKindle()
		{
			return false;
		}
	}
}
