// Stand-in for Unity IAP's UnityPurchasing (UnityEngine.Purchasing, billing): starts the store with the configured products,
// titled and priced as the catalog gives them.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.Purchasing
{
	public abstract class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			ICollection<ProductCatalogItem> catalog = ProductCatalog.LoadDefaultCatalog().allValidProducts;
			List<Product> products = new List<Product>();
			foreach (ProductDefinition definition in builder.m_products)
			{
				foreach (ProductCatalogItem item in catalog)
				{
					if (item.id == definition.id)
					{
						string priceString = "$" + item.price.ToString("0.00", CultureInfo.InvariantCulture);
						products.Add(new Product(definition, new ProductMetadata(priceString, item.title, item.description, "USD", item.price)));
					}
				}
			}
			StoreController controller = new StoreController(listener, new ProductCollection(products.ToArray()));
			listener.OnInitialized(controller, controller);
		}
	}
}
