// Stand-in for Unity IAP's ProductDefinition (UnityEngine.Purchasing, billing).
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public class ProductDefinition
	{
		public ProductDefinition(string id, string storeSpecificId, IEnumerable<PayoutDefinition> payouts)
		{
			this.id = id;
			this.storeSpecificId = storeSpecificId;
			this.payouts = payouts;
		}

		public string id { get; }
		public string storeSpecificId { get; }
		/// <summary>
		/// Always true here; Unity's constructor takes enabled as an argument.
		/// </summary>
		public bool enabled { get; } = true;
		public IEnumerable<PayoutDefinition> payouts { get; }
	}
}
