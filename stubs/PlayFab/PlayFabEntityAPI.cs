// Stand-in for the PlayFab SDK's entity API (profile policies and entity files; the game's server is not available here).
using System;
using PlayFab.EntityModels;
using PlayFab.Internal;

namespace PlayFab
{
	public static class PlayFabEntityAPI
	{
		public static void SetProfilePolicy(SetEntityProfilePolicyRequest request, Action<SetEntityProfilePolicyResponse> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabHttp.MakeApiCall(true, () => PlayFabServer.SetProfilePolicy(request), resultCallback, errorCallback);
		}

		public static void InitiateFileUploads(InitiateFileUploadsRequest request, Action<InitiateFileUploadsResponse> resultCallback, Action<PlayFabError> errorCallback)
		{
			// Upload URLs come back as local file URIs, written by PlayFabHttp.SimplePutCall, not
			// PlayFab's storage addresses.
			PlayFabHttp.MakeApiCall(true, () => PlayFabServer.InitiateFileUploads(request), resultCallback, errorCallback);
		}

		public static void FinalizeFileUploads(FinalizeFileUploadsRequest request, Action<FinalizeFileUploadsResponse> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabHttp.MakeApiCall(true, () => PlayFabServer.FinalizeFileUploads(request), resultCallback, errorCallback);
		}

		public static void AbortFileUploads(AbortFileUploadsRequest request, Action<AbortFileUploadsResponse> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabHttp.MakeApiCall(true, () => PlayFabServer.AbortFileUploads(request), resultCallback, errorCallback);
		}

		public static void GetFiles(GetFilesRequest request, Action<GetFilesResponse> resultCallback, Action<PlayFabError> errorCallback)
		{
			PlayFabHttp.MakeApiCall(true, () => PlayFabServer.GetFiles(request), resultCallback, errorCallback);
		}
	}
}
