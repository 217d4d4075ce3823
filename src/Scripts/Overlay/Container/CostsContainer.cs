using System.Collections.Generic;
using CoreFramework;

namespace FrameworkOverlay
{
	/// <summary>
	/// What a purchase costs: amounts of currencies
	/// </summary>
	public sealed class CostsContainer
	{
		public Dictionary<string, int> m_currencies = new Dictionary<string, int>();

		public int GetCostAmount(string currencyID)
		{
			return m_currencies.GetValueOrDefault(currencyID);
		}
	}
}
