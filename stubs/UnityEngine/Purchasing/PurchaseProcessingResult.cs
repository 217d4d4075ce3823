// Stand-in for Unity IAP's PurchaseProcessingResult (UnityEngine.Purchasing, billing).
namespace UnityEngine.Purchasing
{
	public enum PurchaseProcessingResult
	{
		Complete,
		Pending
	}
}
