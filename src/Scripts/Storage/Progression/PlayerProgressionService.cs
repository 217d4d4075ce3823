/*
 * Abstract base that holds a player's progression flags and claimed rewards. It saves them under
 * one server user-data key, merged with whatever a subclass adds through the Internal methods.
 * Once connected it loads progress, deposits start currencies for a new player and reports the
 * connection. Changes only raise a save flag, which ServiceUpdate turns into a single upload, so
 * several changes in one frame are sent once. A recorded purchase turns ads off when the settings
 * ask for it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CoreFramework;
using CoreFramework.Json;

namespace FrameworkOverlay
{
	public abstract class PlayerProgressionService : ConnectedService
	{
		const string k_keyProgression = "Progression";
		const string k_keyInitialised = "Init";
		const string k_keyRated = "Rated";
		const string k_keyTutorial = "TutoDone";
		const string k_keyPurchaseMade = "PurchaseMade";
		const string k_keyLinkRewards = "LinkRewards";

		bool m_initialisedPlayer;
		bool m_tutorialDone;
		bool m_gameRated;
		bool m_purchaseMade;

		protected AchievementService m_achievementService;
		protected ConnectionService m_connectionService;
		protected BankService m_bankService;
		protected ServerDataService m_serverDataService;
		protected AttributionService m_attributionService;
		protected MetricsService m_metricsService;
		protected SettingsService m_settingsService;
		protected AdService m_adService;
		protected IAPService m_iapService;

		/// <summary>
		/// Set by every change and cleared by ServiceUpdate before it uploads.
		/// </summary>
		protected bool m_requestSave = false;

		/// <summary>
		/// Collected before the player is initialised and deposited once by InitialisePlayer.
		/// </summary>
		Dictionary<string, int> m_startCurrencies = new Dictionary<string, int>();
		List<string> m_claimedRewards = new List<string>();

		//=====PROPERTIES=====
		public bool InitialisedPlayer { get { return m_initialisedPlayer; } }
		public bool TutorialDone { get { return m_tutorialDone; } }
		public bool Rated { get { return m_gameRated; } }
		public bool PurchaseMade { get { return m_purchaseMade; } }
		public List<string> ClaimedRewards { get { return m_claimedRewards; } }

		//=====FUNCTIONS=====
		////Service Functions
		public override void OnCompleteInitialisation()
		{
			m_achievementService = GlobalDirector.Service<AchievementService>();
			m_serverDataService = GlobalDirector.Service<ServerDataService>();
			m_attributionService = GlobalDirector.Service<AttributionService>();
			m_metricsService = GlobalDirector.Service<MetricsService>();
			m_bankService = GlobalDirector.Service<BankService>();
			m_adService = GlobalDirector.Service<AdService>();

			m_settingsService = GlobalDirector.Service<SettingsService>();
			// Settings and progress can load in either order, so ads are checked again once
			// settings arrive.
			m_settingsService.OnSettingsLoaded += () =>
			{
				TryDisableAds();
			};

			m_iapService = GlobalDirector.Service<IAPService>();
			m_iapService.OnPurchaseMade += () =>
			{
				// The guard means only the first purchase saves and checks ads.
				if(m_purchaseMade == false)
				{
					m_purchaseMade = true;
					RequestSave();
					TryDisableAds();
				}
			};

			m_connectionService = GlobalDirector.Service<ConnectionService>();
			m_connectionService.CallWhenConnected(RetrieveProgress);
		}

		public override void ServiceUpdate()
		{
			if (m_requestSave)
			{
				m_requestSave = false;
				UpdateProgress();
			}
		}

		public override Type GetBaseType()
		{
			return typeof(PlayerProgressionService);
		}

		////Public Functions
		public void RequestSave()
		{
			m_requestSave = true;
		}

		public void SetTutorialCompleted()
		{
			if (m_tutorialDone == false)
			{
				m_attributionService.LogCompleteTutorialEvent();
				m_metricsService.LogEvent(MetricsIdentifiers.k_finishedTutorial);

				m_tutorialDone = true;
				RequestSave();
			}
		}

		public void ResetTutorial()
		{
			if (m_tutorialDone == true)
			{
				m_tutorialDone = false;
				RequestSave();
			}
		}

		public void SetGameRated()
		{
			if (m_gameRated == false)
			{
				m_gameRated = true;
				RequestSave();
			}
		}

		public void AddStartCurrency(string currencyID, int amount)
		{
			// Ignored after initialisation, so start currencies only ever reach a new player.
			if (m_initialisedPlayer == false)
			{
				m_startCurrencies.AddOrUpdate(currencyID, amount);
			}
		}

		public void InitialisePlayer()
		{
			if (m_initialisedPlayer == false)
			{
				foreach (var currency in m_startCurrencies)
				{
					m_bankService.Deposit(currency.Key, currency.Value);
				}

				m_initialisedPlayer = true;
				RequestSave();
			}
		}

		public void AddClaimedReward(string claimedReward)
		{
			// RequestSave runs even when the reward was already in the list.
			m_claimedRewards.AddUnique(claimedReward);
			RequestSave();
		}

		public void Clear()
		{
			// m_purchaseMade and the claimed rewards are left as they are.
			m_tutorialDone = false;
			m_initialisedPlayer = false;
			m_gameRated = false;

			ClearInternal();
			RequestSave();
		}

		////Server Functions
		#region SERVER//

		protected virtual void RetrieveProgress()
		{
			Debug.LogWarning("RetrieveProgress");

			m_serverDataService.RetrievePlayerUserData(k_keyProgression,
				(dictionary) =>
				{
					Debug.LogWarning("Retrieved Progress");
					// Stored flags are read before InitialisePlayer, so a returning player's saved
					// Init flag stops a second start deposit.
					Deserialize(dictionary);
					TryDisableAds();
					InitialisePlayer();
					OnConnected();
				},
				() =>
				{
					Debug.LogWarning("Retrieve Progress Failed");
					TryDisableAds();
					// A failure starts another request at once and still calls OnConnected, so the
					// flags keep their current values until a retry succeeds.
					RetrieveProgress();
					OnConnected();
				});
		}

		void UpdateProgress()
		{
			// Sends the full snapshot each time, and the result is not observed.
			m_serverDataService.UpdateUserData(k_keyProgression, Serialize(), null);
		}

		#endregion

		//=====HELPER FUNCTIONS=====
		void TryDisableAds()
		{
			if(m_settingsService != null && m_adService != null && m_purchaseMade && m_settingsService.m_disableAdsAfterPurchase)
			{
				m_adService.DisableAds();
			}
		}

		Dictionary<string, object> Serialize()
		{
			Dictionary<string, object> dictionary = SerializeInternal();
			dictionary.AddOrUpdate(k_keyInitialised, m_initialisedPlayer);
			dictionary.AddOrUpdate(k_keyTutorial, m_tutorialDone);
			dictionary.AddOrUpdate(k_keyRated, m_gameRated);
			dictionary.AddOrUpdate(k_keyPurchaseMade, m_purchaseMade);

			// The rewards key is written only when the list is not empty. Deserialize keeps the
			// current list when the key is absent.
			if(m_claimedRewards.Count > 0)
				dictionary.AddOrUpdate(k_keyLinkRewards, JsonWrapper.SerializeListOfTypes(m_claimedRewards));

			return dictionary;
		}

		void Deserialize(Dictionary<string, object> jsonData)
		{
			// Missing keys read as false.
			m_initialisedPlayer = jsonData.GetValueOrDefault(k_keyInitialised, false).AsBool();
			m_tutorialDone = jsonData.GetValueOrDefault(k_keyTutorial, false).AsBool();
			m_gameRated = jsonData.GetValueOrDefault(k_keyRated, false).AsBool();
			m_purchaseMade = jsonData.GetValueOrDefault(k_keyPurchaseMade, false).AsBool();

			if(jsonData.ContainsKey(k_keyLinkRewards))
				m_claimedRewards = jsonData.GetValue(k_keyLinkRewards).AsList<string>();

			DeserializeInternal(jsonData);
		}

		/// <summary>
		/// The common flags are added to this dictionary afterwards, so a subclass entry under the
		/// same key is overwritten.
		/// </summary>
		protected abstract Dictionary<string, object> SerializeInternal();
		protected abstract void DeserializeInternal(Dictionary<string, object> jsonData);
		protected abstract void ClearInternal();
	}
}
