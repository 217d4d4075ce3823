// Stand-in for Unity IAP's StoreID (UnityEngine.Purchasing, billing): a product's identifier in one store.
namespace UnityEngine.Purchasing
{
	public class StoreID
	{
		public string store;
		public string id;
	}
}
