// Stand-in for Unity IAP's ProductCollection (UnityEngine.Purchasing, billing).
using System;

namespace UnityEngine.Purchasing
{
	public class ProductCollection
	{
		public ProductCollection(Product[] products)
		{
			all = products;
		}

		public Product[] all { get; }

		public Product WithID(string id)
		{
			return Array.Find(all, product => product.definition.id == id);
		}
	}
}
