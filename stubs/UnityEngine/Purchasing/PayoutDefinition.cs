// Stand-in for Unity IAP's PayoutDefinition (UnityEngine.Purchasing, billing): what buying a product gives.
using System;

namespace UnityEngine.Purchasing
{
	public class PayoutDefinition
	{
		public PayoutDefinition(string typeString, string subtype, double quantity, string data)
		{
			PayoutType payoutType;
			type = Enum.TryParse(typeString, out payoutType) ? payoutType : PayoutType.Other;
			this.subtype = subtype;
			this.quantity = quantity;
			this.data = data;
		}

		public PayoutType type { get; }
		public string subtype { get; }
		public double quantity { get; }
		public string data { get; }
	}
}
