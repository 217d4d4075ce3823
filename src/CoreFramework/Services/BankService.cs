/*
 * Holds each currency balance in memory and changes it on deposit and withdrawal. Each change
 * notifies that currency's listeners at once and marks the bank dirty, so the next ServiceUpdate
 * uploads every balance as one object under the Bank key. Balances are filled from the player's
 * server data once the connection is up.
 */
using System;
using System.Collections.Generic;
using CoreFramework.Json;
using FrameworkOverlay;

namespace CoreFramework
{
	/// <summary>
	/// The player's currencies (credits, hints, achievement points), kept in the player's server data
	/// </summary>
	public sealed class BankService : Service
	{
		private const string k_keyBank = "Bank";

		public sealed class Balance
		{
			public int m_current;
		}

		private ServerDataService m_serverDataService;
		private Dictionary<string, Balance> m_balances = new Dictionary<string, Balance>();
		private Dictionary<string, Action<string, Balance>> m_listeners = new Dictionary<string, Action<string, Balance>>();
		private bool m_updateBank;

		public override void OnCompleteInitialisation()
		{
			m_serverDataService = GlobalDirector.Service<ServerDataService>();
			GlobalDirector.Service<ConnectionService>().CallWhenConnected(RetrieveBank);
		}

		public override void ServiceUpdate()
		{
			// The flag batches changes: several deposits in one frame cause a single upload of the
			// whole bank.
			if (m_updateBank)
			{
				m_updateBank = false;
				JsonDictionary bank = new JsonDictionary();
				foreach (var entry in m_balances)
				{
					bank.Add(entry.Key, entry.Value.m_current);
				}
				m_serverDataService.UpdateUserData(k_keyBank, bank);
			}
		}

		public int GetBalance(string currencyID)
		{
			return m_balances.ContainsKey(currencyID) ? m_balances[currencyID].m_current : 0;
		}

		public bool CanAfford(string currencyID, int amount)
		{
			return GetBalance(currencyID) >= amount;
		}

		public void Deposit(string currencyID, int amount)
		{
			SetBalance(currencyID, GetBalance(currencyID) + amount);
		}

		public void Withdraw(string currencyID, int amount)
		{
			// Withdrawals clamp at zero: a balance of 3 minus 5 becomes 0.
			SetBalance(currencyID, Math.Max(GetBalance(currencyID) - amount, 0));
		}

		public void AddCurrencyListener(string currencyID, Action<string, Balance> listener)
		{
			// Adding a delegate to a missing entry starts from null, so the first listener becomes
			// the whole chain; removing the last one leaves null.
			m_listeners[currencyID] = m_listeners.GetValueOrDefault(currencyID) + listener;
		}

		public void RemoveCurrencyListener(string currencyID, Action<string, Balance> listener)
		{
			m_listeners[currencyID] = m_listeners.GetValueOrDefault(currencyID) - listener;
		}

		private void SetBalance(string currencyID, int amount)
		{
			if (!m_balances.ContainsKey(currencyID))
			{
				m_balances.Add(currencyID, new Balance());
			}
			m_balances[currencyID].m_current = amount;
			m_updateBank = true;
			// Listeners receive the stored Balance object itself, not a copy.
			m_listeners.GetValueOrDefault(currencyID).SafeInvoke(currencyID, m_balances[currencyID]);
		}

		private void RetrieveBank()
		{
			m_serverDataService.RetrievePlayerUserData(k_keyBank, (Dictionary<string, object> dictionary) =>
			{
				foreach (var entry in dictionary)
				{
					// Server values replace the balances wholesale without setting the dirty flag
					// or calling listeners, so loading causes no upload.
					m_balances[entry.Key] = new Balance { m_current = entry.Value.AsInt() };
				}
			});
		}
	}
}
