// Stand-in for Unity IAP's ProductCatalogItem (UnityEngine.Purchasing, billing): a product of the catalog, with its
// default title, description and price.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public class ProductCatalogItem
	{
		public string id;
		public ProductType type;
		public string title;
		public string description;
		public decimal price;

		public ICollection<StoreID> allStoreIDs { get; set; } = new List<StoreID>();
		public IList<ProductCatalogPayout> Payouts { get; set; } = new List<ProductCatalogPayout>();
	}
}
