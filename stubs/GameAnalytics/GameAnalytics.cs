// Stand-in for the GameAnalytics SDK (analytics service not available here): each call is logged.
using GameAnalyticsSDK.Setup;
using UnityEngine;

namespace GameAnalyticsSDK
{
	public enum GAProgressionStatus
	{
		Start,
		Complete,
		Fail
	}

	public enum GAResourceFlowType
	{
		Source,
		Sink
	}

	public class GameAnalytics : MonoBehaviour
	{
		private static Settings s_settings;

		/// <summary>
		/// The SDK loads its settings asset from Resources; this stub creates an empty one on first
		/// use, so its currency, item type and dimension lists start empty.
		/// </summary>
		public static Settings SettingsGA
		{
			get
			{
				if (s_settings == null)
				{
					s_settings = ScriptableObject.CreateInstance<Settings>();
				}
				return s_settings;
			}
		}

		public static void Initialize()
		{
			Record("Initialize()");
		}

		public static void SetFacebookId(string facebookId)
		{
			Record($"SetFacebookId({facebookId})");
		}

		public static void SetCustomId(string customId)
		{
			Record($"SetCustomId({customId})");
		}

		public static void RefreshCustomData()
		{
			Record("RefreshCustomData()");
		}

		public static void SetCustomDimension01(string customDimension)
		{
			Record($"SetCustomDimension01({customDimension})");
		}

		public static void NewDesignEvent(string eventName)
		{
			Record($"NewDesignEvent({eventName})");
		}

		public static void NewBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType)
		{
			Record($"NewBusinessEvent({currency}, {amount}, {itemType}, {itemId}, {cartType})");
		}

		public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
		{
			Record($"NewBusinessEventGooglePlay({currency}, {amount}, {itemType}, {itemId}, {cartType}, {receipt}, {signature})");
		}

		public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
		{
			Record($"NewResourceEvent({flowType}, {currency}, {amount}, {itemType}, {itemId})");
		}

		public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01)
		{
			Record($"NewProgressionEvent({progressionStatus}, {progression01})");
		}

		public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02)
		{
			Record($"NewProgressionEvent({progressionStatus}, {progression01}, {progression02})");
		}

		public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03)
		{
			Record($"NewProgressionEvent({progressionStatus}, {progression01}, {progression02}, {progression03})");
		}

		public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, int score)
		{
			Record($"NewProgressionEvent({progressionStatus}, {progression01}, score {score})");
		}

		public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, int score)
		{
			Record($"NewProgressionEvent({progressionStatus}, {progression01}, {progression02}, score {score})");
		}

		public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03, int score)
		{
			Record($"NewProgressionEvent({progressionStatus}, {progression01}, {progression02}, {progression03}, score {score})");
		}

		/// <summary>
		/// The SDK would send each event to the GameAnalytics service; here every call only writes
		/// a log line.
		/// </summary>
		private static void Record(string call)
		{
			Debug.Log("GameAnalytics: " + call);
		}
	}
}
