// Stand-in for the PlayFab SDK's client API (the game's server is not available here).
using System;
using PlayFab.ClientModels;
using PlayFab.Internal;

namespace PlayFab
{
	public static class PlayFabClientAPI
	{
		public static bool IsClientLoggedIn()
		{
			return PlayFabServer.IsLoggedIn;
		}

		public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabHttp.MakeApiCall(false, () => PlayFabServer.LoginWithCustomID(request), resultCallback, errorCallback);
		}

		public static void GetAccountInfo(GetAccountInfoRequest request, Action<GetAccountInfoResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			// The request is ignored and the answer is always the logged-in player's; PlayFab can
			// also look up another account.
			PlayFabHttp.MakeApiCall(true, () => PlayFabServer.GetAccountInfo(), resultCallback, errorCallback);
		}

		public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabHttp.MakeApiCall(true, () => PlayFabServer.UpdateUserTitleDisplayName(request), resultCallback, errorCallback);
		}

		public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			// PlayFab filters by the request's Keys; this stub has no such field and returns every
			// TitleData entry.
			PlayFabHttp.MakeApiCall(true, () => new GetTitleDataResult { Data = PlayFabServer.TitleFileSection("TitleData", null) },
				resultCallback, errorCallback);
		}

		public static void GetPublisherData(GetPublisherDataRequest request, Action<GetPublisherDataResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabHttp.MakeApiCall(true, () => new GetPublisherDataResult { Data = PlayFabServer.TitleFileSection("PublisherData", request.Keys) },
				resultCallback, errorCallback);
		}

		// The server's cloud functions are not part of this stand-in: each call answers with no result and no error.
		public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabHttp.MakeApiCall(true, () => PlayFabServer.ExecuteCloudScript(request), resultCallback, errorCallback);
		}

		public static void GetFriendsList(GetFriendsListRequest request, Action<GetFriendsListResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			// IncludeFacebookFriends is ignored, so FacebookInfo is never filled.
			PlayFabHttp.MakeApiCall(true, () => PlayFabServer.GetFriendsList(), resultCallback, errorCallback);
		}

		// Store items come from the IAP catalog, priced in the real-money currency "RM" (cents).
		public static void GetStoreItems(GetStoreItemsRequest request, Action<GetStoreItemsResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			// CatalogVersion and StoreId are ignored.
			PlayFabHttp.MakeApiCall(true, () => PlayFabServer.GetStoreItems(), resultCallback, errorCallback);
		}

		// Receipts are refused unless a test's own call accepts them (PlayFabStandIn.ReceiptsAccepted).
		public static void ValidateGooglePlayPurchase(ValidateGooglePlayPurchaseRequest request, Action<ValidateGooglePlayPurchaseResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabHttp.MakeApiCall(true, () => PlayFabServer.ValidateReceipt(new ValidateGooglePlayPurchaseResult()), resultCallback, errorCallback);
		}

		public static void ValidateIOSReceipt(ValidateIOSReceiptRequest request, Action<ValidateIOSReceiptResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabHttp.MakeApiCall(true, () => PlayFabServer.ValidateReceipt(new ValidateIOSReceiptResult()), resultCallback, errorCallback);
		}
	}
}
