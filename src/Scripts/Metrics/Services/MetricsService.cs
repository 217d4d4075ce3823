using System;
using System.Collections.Generic;
using CoreFramework;
using GameAnalyticsSDK;
using UnityEngine;

namespace FrameworkOverlay
{
	public sealed class MetricsService : Service
	{
		LoginService m_loginService;
		FacebookService m_facebookService;
		ConnectionService m_connectionService;
		bool m_initialised;

		readonly List<string> m_registeredCurrencies = new List<string>()
		{
			"credits",
			"AP",
		};

		readonly List<string> m_registeredItems = new List<string>()
		{
			MetricsIdentifiers.k_typeAchievement,
			MetricsIdentifiers.k_typeConversion,
			MetricsIdentifiers.k_typeGameplay,
			MetricsIdentifiers.k_typePurchase,
			MetricsIdentifiers.k_typeReward,
		};

		readonly List<string> m_registeredAcquisition = new List<string>()
		{
			MetricsIdentifiers.k_acquisitionAdWords,
			MetricsIdentifiers.k_acquisitionAppLike,
			MetricsIdentifiers.k_acquisitionFacebook,
			MetricsIdentifiers.k_acquisitionGoogleAds,
		};

		public override void OnCompleteInitialisation()
		{
			DefineCustomData();

			//Tries to retrieve the FacebookID to send it
			m_facebookService = GlobalDirector.Service<FacebookService>();
			m_facebookService.CallWhenConnected(() =>
			{
				GameAnalytics.SetFacebookId(m_facebookService.m_facebookID);
			});

			//Checks if player has accepted to give info to ADs
			var legalService = GlobalDirector.Service<LegalService>();
			m_loginService = GlobalDirector.Service<LoginService>();
			m_connectionService = GlobalDirector.Service<ConnectionService>();
			m_connectionService.CallWhenConnected(() =>
			{
				//Sends the PlayFabID to allow the connection between sources of data only if the player has accepted to give data
				string customID = m_loginService.m_playFabID;

				if (legalService.PersonalisedAdsEnabled == false)
					customID = string.Empty;

				GameAnalytics.RefreshCustomData();
				GameAnalytics.SetCustomId(customID);
				GameAnalytics.Initialize();
				m_initialised = true;
			});
		}

		// ----------------------------------CUSTOM METHODS----------------------------------
		//======================================BEFORE INITIALISATION===========================================
		/// <summary>
		/// Register a currency before the initialisation. (You can't anymore register a currency once the initialisation of the metrics are done)
		/// </summary>
		/// <param name="currency">Currency to register</param>
		public void RegisterCurrency(string currency)
		{
			m_registeredCurrencies.Add(currency);

			if (m_initialised)
				Debug.LogWarning("GameAnalytics is already initialised. The currency won't be added: " + currency);
		}

		/// <summary>
		/// Register a type of item before the initialisation. (You can't anymore register a type of item once the initialisation of the metrics are done)
		/// </summary>
		/// <param name="itemType">ItemType to register</param>
		public void RegisterItemType(string itemType)
		{
			m_registeredItems.Add(itemType);

			if (m_initialised)
				Debug.LogWarning("GameAnalytics is already initialised. The item won't be added: " + itemType);
		}

		/// <summary>
		/// Register an acquisition type before the initialisation. (You can't anymore register an acquisition type once the initialisation of the metrics are done)
		/// </summary>
		/// <param name="acquisitionType">Acquisition type to register</param>
		public void RegisterAcquisitionType(string acquisitionType)
		{
			m_registeredAcquisition.Add(acquisitionType);

			if (m_initialised)
				Debug.LogWarning("GameAnalytics is already initialised. The acquisition type won't be added: " + acquisitionType);
		}

		//========================================MAIN LOGICS===========================================
		public void SetAcquisitionType(string channel)
		{
			if (!string.IsNullOrEmpty(channel))
			{
				string channelText = channel;

				if (MetricsIdentifiers.k_channelsToAcquisition.ContainsKey(channel))
					channelText = MetricsIdentifiers.k_channelsToAcquisition[channel];

				GameAnalytics.SetCustomDimension01(channelText);
			}
		}

		/// <summary>
		/// Send an event the way GameAnalytics is ask to but through our wrapper
		/// </summary>
		/// <param name="eventID">Event ID</param>
		public void LogEvent(string eventID)
		{
			GameAnalytics.NewDesignEvent(eventID);
		}

		/// <summary>
		/// Send an event the way GameAnalytics is ask to but through our wrapper
		/// </summary>
		/// <param name="eventID">Event ID</param>
		/// <param name="subEvents">All the subevents needs to be before the value (a maximum 3)</param>
		public void LogEvent(string eventID, params string[] subEvents)
		{
			if (subEvents.Length > 3)
				Debug.LogWarning("There are too many params for this event. Please send 3 params max.");

			foreach (string sub in subEvents)
				eventID = String.Format("{0}:{1}", eventID, sub);

			LogEvent(eventID);
		}

		/// <summary>
		/// Track Sink event for currency base on currency type
		/// </summary>
		/// <param name="currencyID">Currency identifier</param>
		/// <param name="amount">Amount involved in the transaction</param>
		/// <param name="itemType">Type of the item bought</param>
		/// <param name="itemID">Identifier of the item bought</param>
		public void LogSinkEvent(string currencyID, int amount, string itemType, string itemID)
		{
			LogResourceEvent(GAResourceFlowType.Sink, currencyID, amount, itemType, itemID);
		}

		/// <summary>
		/// Track Sink event for credits
		/// </summary>
		/// <param name="amount">Amount involved in the transaction</param>
		/// <param name="itemType">Type of the item bought</param>
		/// <param name="itemID">Identifier of the item bought</param>
		public void LogSinkCreditsEvent(int amount, string itemType, string itemID)
		{
			LogSinkEvent("credits", amount, itemType, itemID);
		}

		/// <summary>
		/// Track Sink event for AP
		/// </summary>
		/// <param name="amount">Amount involved in the transaction</param>
		/// <param name="itemType">Type of the item bought</param>
		/// <param name="itemID">Identifier of the item bought</param>
		public void LogSinkAPEvent(int amount, string itemType, string itemID)
		{
			LogSinkEvent("AP", amount, itemType, itemID);
		}

		/// <summary>
		/// Track Source event for currency base on currency type
		/// </summary>
		/// <param name="currencyID">Currency identifier</param>
		/// <param name="amount">Amount involved in the transaction</param>
		/// <param name="itemType">Type of the item bought</param>
		/// <param name="itemID">Identifier of the item bought</param>
		public void LogSourceEvent(string currencyID, int amount, string itemType, string itemID)
		{
			LogResourceEvent(GAResourceFlowType.Source, currencyID, amount, itemType, itemID);
		}

		/// <summary>
		/// Track Source event for credits
		/// </summary>
		/// <param name="amount">Amount involved in the transaction</param>
		/// <param name="itemType">Type of the item bought</param>
		/// <param name="itemID">Identifier of the item bought</param>
		public void LogSourceCreditsEvent(int amount, string itemType, string itemID)
		{
			LogSourceEvent("credits", amount, itemType, itemID);
		}

		/// <summary>
		/// Track Source event for AP
		/// </summary>
		/// <param name="amount">Amount involved in the transaction</param>
		/// <param name="itemType">Type of the item bought</param>
		/// <param name="itemID">Identifier of the item bought</param>
		public void LogSourceAPEvent(int amount, string itemType, string itemID)
		{
			LogSourceEvent("AP", amount, itemType, itemID);
		}

		/// <summary>
		/// Track ProgressStart event with free string params (Max 3)
		/// </summary>
		/// <param name="progress">Multiple string params (Max 3)</param>
		public void LogProgressStartEvent(params string[] progress)
		{
			LogProgressEvent(GAProgressionStatus.Start, progress);
		}

		/// <summary>
		/// Track ProgressComplete event with free string params (Max 3)
		/// </summary>
		/// <param name="progress">Multiple string params (Max 3)</param>
		public void LogProgressCompleteEvent(params string[] progress)
		{
			LogProgressEvent(GAProgressionStatus.Complete, progress);
		}

		/// <summary>
		/// ProgressFail event with free string params (Max 3)
		/// </summary>
		/// <param name="progress">Multiple string params (Max 3)</param>
		public void LogProgressFailEvent(params string[] progress)
		{
			LogProgressEvent(GAProgressionStatus.Fail, progress);
		}

		/// <summary>
		/// Track Purchase event for android
		/// </summary>
		/// <param name="currency">Currency identifier</param>
		/// <param name="amount">Amount involved in the transaction</param>
		/// <param name="itemType">Type of the item bought</param>
		/// <param name="itemID">Identifier of the item bought</param>
		/// <param name="where">Where the purchase is made</param>
		/// <param name="receipt">Receipt of the purchase</param>
		/// <param name="signature">Signature of the purchase</param>
		public void LogPurchaseEvent(string currency, int amount, string itemType, string itemID, string where, string receipt = "", string signature = "")
		{
			if (receipt != string.Empty && signature != string.Empty)
			{
				GameAnalytics.NewBusinessEventGooglePlay(currency, amount, itemType, itemID, where, receipt, signature);
			}
			else
			{
				GameAnalytics.NewBusinessEvent(currency, amount, itemType, itemID, where);
			}
		}

		// ----------------------------- PRIVATE METHODS ------------------
		/// <summary>
		/// Define specific fields in the settings corresponding to our own identifiers
		/// </summary>
		void DefineCustomData()
		{
			foreach (string currency in m_registeredCurrencies)
			{
				GameAnalytics.SettingsGA.ResourceCurrencies.AddUnique(currency);
			}

			foreach (string item in m_registeredItems)
			{
				GameAnalytics.SettingsGA.ResourceItemTypes.AddUnique(item);
			}

			foreach (string channel in m_registeredAcquisition)
			{
				GameAnalytics.SettingsGA.CustomDimensions01.AddUnique(channel);
			}
		}

		/// <summary>
		/// Track any events that are tagged as source or sink with a specific checkpoint
		/// </summary>
		/// <param name="type">Enum that could be Source | Sink</param>
		/// <param name="currencyID">Currency identifier</param>
		/// <param name="amount">Amount involved in the transaction</param>
		/// <param name="itemType">Type of the item bought</param>
		/// <param name="itemID">Identifier of the item bought</param>
		void LogResourceEvent(GAResourceFlowType type, string currencyID, int amount, string itemType, string itemID)
		{
			GameAnalytics.NewResourceEvent(type, currencyID, amount, itemType, itemID);
		}

		/// <summary>
		/// Track any events that are tagged as progression with a specific checkpoint (from string params)
		/// </summary>
		/// <param name="status">Enum that could be Start | Fail | Complete</param>
		/// <param name="progress">Any progression refers to a point in the game or a meta progression through a specific feature</param>
		void LogProgressEvent(GAProgressionStatus status, params string[] progress)
		{
			if (progress.Length > 3)
				Debug.LogWarning("There are too many params for this event. Please send 3 params max.");

			if (progress.Length > 0)
			{
				// Get the score in param
				int score = 0;
				bool scoreParsed = false;

				// List of string event
				List<string> progressList = new List<string>();

				for (int i = 0; i <= 3; i++)
				{
					if (i > 0 && i == progress.Length - 1) //the progress isn't negative
					{
						scoreParsed = int.TryParse(progress[i], out score);

						if (!scoreParsed) //the score was not a number
						{
							progressList.Add(progress[i]);
						}
					}
					else if (i < progress.Length)
					{
						progressList.Add(progress[i]);
					}
				}

				if (scoreParsed)
				{
					LogProgressEvent(status, progressList, score);
				}
				else
				{
					LogProgressEvent(status, progressList);
				}
			}
		}

		/// <summary>
		/// Track any events that are tagged as progression with a specific checkpoint
		/// </summary>
		/// <param name="status">Enum that could be Start | Fail | Complete</param>
		/// <param name="progressList">List of string to determined which event author has to track</param>
		void LogProgressEvent(GAProgressionStatus status, List<string> progressList)
		{
			if (progressList.Count == 3)
			{
				GameAnalytics.NewProgressionEvent(status, progressList[0], progressList[1], progressList[2]);
			}
			else if (progressList.Count == 2)
			{
				GameAnalytics.NewProgressionEvent(status, progressList[0], progressList[1]);
			}
			else if (progressList.Count == 1)
			{
				GameAnalytics.NewProgressionEvent(status, progressList[0]);
			}
		}

		/// <summary>
		/// Track any events that are tagged as progression with a specific checkpoint
		/// </summary>
		/// <param name="status">Enum that could be Start | Fail | Complete</param>
		/// <param name="progressList">List of string to determined which event author has to track</param>
		/// <param name="score">Score of the progression</param>
		void LogProgressEvent(GAProgressionStatus status, List<string> progressList, int score)
		{
			if (progressList.Count == 3)
			{
				GameAnalytics.NewProgressionEvent(status, progressList[0], progressList[1], progressList[2], score);
			}
			else if (progressList.Count == 2)
			{
				GameAnalytics.NewProgressionEvent(status, progressList[0], progressList[1], score);
			}
			else if (progressList.Count == 1)
			{
				GameAnalytics.NewProgressionEvent(status, progressList[0], score);
			}
		}
	}
}
