// Stand-in for Unity IAP's IStoreListener (UnityEngine.Purchasing, billing).
namespace UnityEngine.Purchasing
{
	public interface IStoreListener
	{
		/// <summary>
		/// UnityPurchasing.Initialize here always calls OnInitialized, even when no product matches
		/// the catalog, where Unity reports NoProductsAvailable through this.
		/// </summary>
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs purchaseEvent);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
	}
}
