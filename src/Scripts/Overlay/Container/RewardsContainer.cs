using System.Collections.Generic;
using CoreFramework;

namespace FrameworkOverlay
{
	/// <summary>
	/// What a purchase gives: amounts of currencies and inventory items by reward tag
	/// </summary>
	public sealed class RewardsContainer
	{
		public Dictionary<string, int> m_currencies = new Dictionary<string, int>();
		public Dictionary<string, List<InventoryItem>> m_items = new Dictionary<string, List<InventoryItem>>();

		public void AddCurrencyAmount(string currencyID, int amount)
		{
			m_currencies[currencyID] = GetCurrencyAmount(currencyID) + amount;
		}

		public int GetCurrencyAmount(string currencyID)
		{
			return m_currencies.GetValueOrDefault(currencyID);
		}
	}
}
