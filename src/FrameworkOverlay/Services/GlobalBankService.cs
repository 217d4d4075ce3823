using System;
using CoreFramework;
using CoreFramework.Json;

namespace FrameworkOverlay
{
	/// <summary>
	/// The publisher's bank shared by its games: converts a global currency into this game's credits at the rate that
	/// the server publishes in its title data
	/// </summary>
	public sealed class GlobalBankService : Service
	{
		private const string k_localCurrency = "credits";
		private const string k_keyConversionRates = "ConversionRates";

		private ServerDataService m_serverDataService;
		private BankService m_bankService;

		public override void OnCompleteInitialisation()
		{
			m_serverDataService = GlobalDirector.Service<ServerDataService>();
			m_bankService = GlobalDirector.Service<BankService>();
		}

		public void RetrieveConversionRate(string currencyID, Action<float> callback)
		{
			m_serverDataService.RetrieveTitleData(k_keyConversionRates,
				(rates) => callback.SafeInvoke(rates.GetValue(currencyID).AsFloat()),
				() => callback.SafeInvoke(0.0f));
		}

		public void ConvertGlobalToLocalCurrency(string currencyID, int amount, int amountConverted, Action<bool> callback)
		{
			bool affordable = m_bankService.CanAfford(currencyID, amount);
			if (affordable)
			{
				m_bankService.Withdraw(currencyID, amount);
				m_bankService.Deposit(k_localCurrency, amountConverted);
			}
			callback.SafeInvoke(affordable);
		}
	}
}
