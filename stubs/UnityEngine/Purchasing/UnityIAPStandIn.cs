// Stand-in test hook for billing (Unity IAP): a test's own call makes the next purchase paid.
namespace UnityEngine.Purchasing
{
	public static class UnityIAPStandIn
	{
		public static bool NextPurchasePaid = false;
	}
}
