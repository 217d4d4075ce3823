/*
 * Moves currencies and items between a costs or rewards container and the BankService and
 * InventoryService. Spend makes no affordability check itself, so callers check CanAfford first.
 */
using CoreFramework;

namespace FrameworkOverlay
{
	/// <summary>
	/// Pays costs from the bank and hands rewards to the bank and the inventory
	/// </summary>
	public sealed class TransactionService : Service
	{
		private BankService m_bankService;

		public override void OnCompleteInitialisation()
		{
			m_bankService = GlobalDirector.Service<BankService>();
		}

		public void Reward(RewardsContainer rewards)
		{
			foreach (var currency in rewards.m_currencies)
			{
				m_bankService.Deposit(currency.Key, currency.Value);
			}
			foreach (var items in rewards.m_items)
			{
				foreach (InventoryItem item in items.Value)
				{
					// Each item is rewarded on its own, keyed by its container entry's key.
					GlobalDirector.Service<InventoryService>().RewardItem(items.Key, item);
				}
			}
		}

		/// <summary>
		/// Checks each currency separately and returns false at the first shortfall; a container
		/// with no currencies is affordable.
		/// </summary>
		public bool CanAfford(CostsContainer costs)
		{
			foreach (var currency in costs.m_currencies)
			{
				if (!m_bankService.CanAfford(currency.Key, currency.Value))
				{
					return false;
				}
			}
			return true;
		}

		public void Spend(CostsContainer costs)
		{
			foreach (var currency in costs.m_currencies)
			{
				m_bankService.Withdraw(currency.Key, currency.Value);
			}
		}
	}
}
