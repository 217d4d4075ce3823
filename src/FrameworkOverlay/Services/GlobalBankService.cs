using System;
using CoreFramework;
using CoreFramework.Json;

namespace FrameworkOverlay
{
	/// <summary>
	/// The publisher's bank shared by its games: converts a global currency into this game's credits through the server
	/// </summary>
	public sealed class GlobalBankService : Service
	{
		private const string k_localCurrency = "credits";
		private const string k_keyCurrency = "currencyID";
		private const string k_keyAmount = "amount";
		private const string k_keyRate = "rate";

		private CloudScriptService m_cloudScriptService;
		private BankService m_bankService;

		public override void OnCompleteInitialisation()
		{
			m_cloudScriptService = GlobalDirector.Service<CloudScriptService>();
			m_bankService = GlobalDirector.Service<BankService>();
		}

		public void RetrieveConversionRate(string currencyID, Action<float> callback)
		{
			m_cloudScriptService.ImmediateCloudScript("getConversionRate", new JsonDictionary { { k_keyCurrency, currencyID } },
				(dictionary) => callback.SafeInvoke(dictionary == null ? 0.0f : Convert.ToSingle(dictionary.GetValueOrDefault(k_keyRate, 0.0))),
				() => callback.SafeInvoke(0.0f));
		}

		public void ConvertGlobalToLocalCurrency(string currencyID, int amount, int amountConverted, Action<bool> callback)
		{
			m_cloudScriptService.ImmediateCloudScript("convertGlobalCurrency", new JsonDictionary { { k_keyCurrency, currencyID }, { k_keyAmount, amount } },
				(dictionary) =>
				{
					if (dictionary != null)
					{
						m_bankService.Withdraw(currencyID, amount);
						m_bankService.Deposit(k_localCurrency, amountConverted);
					}
					callback.SafeInvoke(dictionary != null);
				},
				() => callback.SafeInvoke(false));
		}
	}
}
