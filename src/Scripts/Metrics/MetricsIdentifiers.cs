using System.Collections.Generic;

namespace FrameworkOverlay
{
	/// <summary>
	/// Identifiers of the metrics: event names, item types and acquisition channels
	/// </summary>
	public static class MetricsIdentifiers
	{
		// Events
		public const string k_finishedTutorial = "FinishedTutorial";
		public const string k_playerCrossPromoPlay = "PlayerCrossPromoPlay";
		public const string k_shopBoughtFormat = "ShopBought_{0}";

		// Item types
		public const string k_typeAchievement = "Achievement";
		public const string k_typeConversion = "Conversion";
		public const string k_typeGameplay = "Gameplay";
		public const string k_typePurchase = "Purchase";
		public const string k_typeReward = "Reward";

		// Acquisition
		public const string k_acquisitionAdWords = "AdWords";
		public const string k_acquisitionAppLike = "AppLike";
		public const string k_acquisitionFacebook = "Facebook";
		public const string k_acquisitionGoogleAds = "GoogleAds";

		/// <summary>Install channels (as the install referrer names them) to their acquisition type</summary>
		public static readonly Dictionary<string, string> k_channelsToAcquisition = new Dictionary<string, string>
		{
			{ "adwords", k_acquisitionAdWords },
			{ "applike", k_acquisitionAppLike },
			{ "facebook", k_acquisitionFacebook },
			{ "googleads", k_acquisitionGoogleAds },
		};
	}
}
