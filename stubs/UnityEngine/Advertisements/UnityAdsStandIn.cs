// Stand-in test hook for the ad network (Unity Ads): a test's own call makes the next rewarded ad ready and finish.
namespace UnityEngine.Advertisements
{
	public static class UnityAdsStandIn
	{
		public static bool AdReady = false;
	}
}
