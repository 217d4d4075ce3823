using System;
using UnityEngine;

namespace CoreFramework
{
	/// <summary>
	/// Facts about the device the game runs on
	/// </summary>
	public static class DeviceUtils
	{
		public const string k_keyStoreAmazon = "Amazon";
		public const string k_keyStoreGoogle = "Google";

		private const string k_kindleModelPrefix = "Amazon";

		public static bool IsKindle()
		{
			return SystemInfo.deviceModel.StartsWith(k_kindleModelPrefix, StringComparison.Ordinal);
		}
	}
}
