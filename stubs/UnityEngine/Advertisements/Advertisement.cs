// Stand-in for Unity Ads (UnityEngine.Advertisements, the ad network): no ad is ever ready, so a rewarded ad fails;
// only a test's own call (UnityAdsStandIn.AdReady) makes the next one finish. Banners log being shown and hidden.
using UnityEngine;

namespace UnityEngine.Advertisements
{
	public static class Advertisement
	{
		public static void Initialize(string gameId)
		{
			Debug.Log("Unity Ads: initialised " + gameId);
		}

		public static bool IsReady(string placementId)
		{
			return UnityAdsStandIn.AdReady;
		}

		public static void Show(string placementId, ShowOptions showOptions)
		{
			ShowResult result = UnityAdsStandIn.AdReady ? ShowResult.Finished : ShowResult.Failed;
			UnityAdsStandIn.AdReady = false;
			Debug.Log("Unity Ads: ad " + placementId + " " + result);
			showOptions.resultCallback?.Invoke(result);
		}

		public static class Banner
		{
			public static void Show(string placementId)
			{
				Debug.Log("Unity Ads: banner shown " + placementId);
			}

			public static void Hide()
			{
				Debug.Log("Unity Ads: banner hidden");
			}
		}
	}
}
