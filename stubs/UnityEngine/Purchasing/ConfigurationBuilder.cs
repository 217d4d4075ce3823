// Stand-in for Unity IAP's ConfigurationBuilder (UnityEngine.Purchasing, billing): the products to ask the store for.
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> m_products = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
		{
			// The modules are ignored; Unity IAP uses them to pick the store.
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs, params PayoutDefinition[] payouts)
		{
			string storeSpecificId = id;
			foreach (KeyValuePair<string, string> storeID in storeIDs ?? new IDs())
			{
				if (storeID.Key == StandardPurchasingModule.k_store)
				{
					storeSpecificId = storeID.Value;
				}
			}
			m_products.Add(new ProductDefinition(id, storeSpecificId, payouts));
			return this;
		}
	}
}
