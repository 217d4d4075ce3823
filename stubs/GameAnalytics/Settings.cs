// Stand-in for the GameAnalytics SDK's settings asset (GameAnalyticsSDK.Setup.Settings).
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK.Setup
{
	public class Settings : ScriptableObject
	{
		public List<string> ResourceCurrencies = new List<string>();
		public List<string> ResourceItemTypes = new List<string>();
		public List<string> CustomDimensions01 = new List<string>();
	}
}
