// Stand-in for Unity IAP's PurchaseFailureReason (UnityEngine.Purchasing, billing).
namespace UnityEngine.Purchasing
{
	public enum PurchaseFailureReason
	{
		ExistingPurchasePending,
		PaymentDeclined,
		DuplicateTransaction
	}
}
