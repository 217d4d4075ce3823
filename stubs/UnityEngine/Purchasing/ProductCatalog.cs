// Stand-in for Unity IAP's ProductCatalog (UnityEngine.Purchasing, billing): the products of Resources/IAPProductCatalog.
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine.Purchasing
{
	public class ProductCatalog
	{
		private static readonly JsonSerializerOptions s_options = new JsonSerializerOptions
		{
			IncludeFields = true,
			PropertyNameCaseInsensitive = true,
			Converters = { new JsonStringEnumConverter() }
		};

		public List<ProductCatalogItem> products { get; set; } = new List<ProductCatalogItem>();

		public ICollection<ProductCatalogItem> allValidProducts
		{
			get { return products.FindAll(item => !string.IsNullOrEmpty(item.id)); }
		}

		public static ProductCatalog LoadDefaultCatalog()
		{
			TextAsset asset = Resources.Load<TextAsset>("IAPProductCatalog");
			return asset == null ? new ProductCatalog() : JsonSerializer.Deserialize<ProductCatalog>(asset.text, s_options);
		}
	}
}
