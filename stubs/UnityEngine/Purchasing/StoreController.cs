// Stand-in for Unity IAP's store controller (UnityEngine.Purchasing, billing): every payment is declined, except the one
// that a test's own call (UnityIAPStandIn.NextPurchasePaid) pays; that purchase gets a Google Play receipt. A purchase that
// the game leaves pending stays in UnityIAPStandIn.PendingPurchases until the game confirms it.
using System;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
	internal sealed class StoreController : IStoreController, IExtensionProvider
	{
		private readonly IStoreListener m_listener;

		public StoreController(IStoreListener listener, ProductCollection products)
		{
			m_listener = listener;
			this.products = products;
		}

		public ProductCollection products { get; }

		public void InitiatePurchase(Product product)
		{
			if (!UnityIAPStandIn.NextPurchasePaid)
			{
				m_listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
				return;
			}
			UnityIAPStandIn.NextPurchasePaid = false;
			string orderId = "GPA." + Guid.NewGuid().ToString("N");
			string json = JsonSerializer.Serialize(new { orderId, productId = product.definition.storeSpecificId, purchaseState = 0 });
			string payload = JsonSerializer.Serialize(new { json, signature = Convert.ToBase64String(Guid.NewGuid().ToByteArray()) });
			product.receipt = JsonSerializer.Serialize(new { Store = StandardPurchasingModule.k_store, TransactionID = orderId, Payload = payload });
			if (m_listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Pending)
			{
				UnityIAPStandIn.PendingPurchases.Add(product.definition.id);
			}
		}

		public void ConfirmPendingPurchase(Product product)
		{
			UnityIAPStandIn.PendingPurchases.Remove(product.definition.id);
			product.receipt = null;
		}
	}
}
