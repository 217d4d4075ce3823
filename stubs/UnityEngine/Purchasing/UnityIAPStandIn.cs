// Stand-in test hook for billing (Unity IAP): a test's own call makes the next purchase paid; the store's paid purchases
// that the game has left pending and not yet confirmed are listed by product ID.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public static class UnityIAPStandIn
	{
		public static bool NextPurchasePaid = false;
		public static readonly List<string> PendingPurchases = new List<string>();
	}
}
