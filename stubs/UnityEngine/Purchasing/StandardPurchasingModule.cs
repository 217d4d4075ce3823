// Stand-in for Unity IAP's StandardPurchasingModule (UnityEngine.Purchasing, billing): the device's store, Google Play.
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
	public class StandardPurchasingModule : IPurchasingModule
	{
		internal const string k_store = "GooglePlay";

		public static StandardPurchasingModule Instance()
		{
			return new StandardPurchasingModule();
		}
	}
}
