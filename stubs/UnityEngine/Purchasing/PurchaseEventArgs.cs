// Stand-in for Unity IAP's PurchaseEventArgs (UnityEngine.Purchasing, billing).
namespace UnityEngine.Purchasing
{
	public class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product product)
		{
			purchasedProduct = product;
		}

		public Product purchasedProduct { get; }
	}
}
