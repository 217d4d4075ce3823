using System.Collections.Generic;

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
			return m_currencies.ContainsKey(currencyID) ? m_currencies[currencyID] : 0;
		}
	}
}
