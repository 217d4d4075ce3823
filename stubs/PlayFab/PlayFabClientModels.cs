// Stand-in for the PlayFab SDK's client API models (PlayFab.ClientModels, 2018-era SDK shapes).
using System.Collections.Generic;
using PlayFab.EntityModels;

namespace PlayFab.ClientModels
{
	public enum UserDataPermission
	{
		/// <summary>
		/// PlayFab also has Private; this stub defines only Public.
		/// </summary>
		Public
	}

	public class LoginWithCustomIDRequest
	{
		public string CustomId;
		public bool? CreateAccount;
	}

	public class EntityTokenResponse
	{
		public EntityKey Entity;
	}

	/// <summary>
	/// PlayFab's result also carries a SessionTicket and more; only these three are kept.
	/// </summary>
	public class LoginResult
	{
		public string PlayFabId;
		public bool NewlyCreated;
		public EntityTokenResponse EntityToken;
	}

	public class GetAccountInfoRequest
	{
	}

	public class GetAccountInfoResult
	{
		public UserAccountInfo AccountInfo;
	}

	public class UserAccountInfo
	{
		public UserTitleInfo TitleInfo;
	}

	public class UserTitleInfo
	{
		public string DisplayName;
	}

	public class ExecuteCloudScriptRequest
	{
		public string FunctionName;
		public object FunctionParameter;
		public bool? GeneratePlayStreamEvent;
	}

	public class ScriptExecutionError
	{
	}

	public class ExecuteCloudScriptResult
	{
		public object FunctionResult;
		public ScriptExecutionError Error;
	}

	public class GetFriendsListRequest
	{
		public bool? IncludeFacebookFriends;
	}

	public class GetFriendsListResult
	{
		public List<FriendInfo> Friends;
	}

	public class FriendInfo
	{
		public string FriendPlayFabId;
		public List<string> Tags;
		public UserFacebookInfo FacebookInfo;
	}

	public class UserFacebookInfo
	{
		public string FacebookId;
		public string FullName;
	}

	/// <summary>
	/// PlayFab's request also has Keys to select entries; this one has none.
	/// </summary>
	public class GetTitleDataRequest
	{
	}

	public class GetTitleDataResult
	{
		public Dictionary<string, string> Data;
	}

	public class GetPublisherDataRequest
	{
		public List<string> Keys;
	}

	public class GetPublisherDataResult
	{
		public Dictionary<string, string> Data;
	}

	public class UpdateUserTitleDisplayNameRequest
	{
		public string DisplayName;
	}

	public class UpdateUserTitleDisplayNameResult
	{
	}

	public class GetStoreItemsRequest
	{
		public string CatalogVersion;
		public string StoreId;
	}

	public class GetStoreItemsResult
	{
		public List<StoreItem> Store;
	}

	public class StoreItem
	{
		public string ItemId;
		public Dictionary<string, uint> VirtualCurrencyPrices;
	}

	public class ValidateGooglePlayPurchaseRequest
	{
		public string CurrencyCode;
		public uint? PurchasePrice;
		public string ReceiptJson;
		public string Signature;
	}

	public class ValidateGooglePlayPurchaseResult
	{
	}

	public class ValidateIOSReceiptRequest
	{
		public string CurrencyCode;
		public int PurchasePrice;
		public string ReceiptData;
	}

	public class ValidateIOSReceiptResult
	{
	}
}
