// Stand-in for Unity IAP's Product (UnityEngine.Purchasing, billing).
namespace UnityEngine.Purchasing
{
	public class Product
	{
		public Product(ProductDefinition definition, ProductMetadata metadata)
		{
			this.definition = definition;
			this.metadata = metadata;
		}

		public ProductDefinition definition { get; }
		public ProductMetadata metadata { get; }
		/// <summary>
		/// Always true here; Unity sets it from the store.
		/// </summary>
		public bool availableToPurchase { get; } = true;
		public string receipt { get; internal set; }
	}
}
