// Stand-in for Unity IAP's ProductCatalogPayout (UnityEngine.Purchasing, billing).
namespace UnityEngine.Purchasing
{
	public class ProductCatalogPayout
	{
		public string typeString { get; set; }
		public string subtype { get; set; }
		public double quantity { get; set; }
		public string data { get; set; }
	}
}
