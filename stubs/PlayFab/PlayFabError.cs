// Stand-in for the PlayFab SDK's error type and error codes (the game's server is not available here).
namespace PlayFab
{
	public enum PlayFabErrorCode
	{
		ConnectionError,
		InvalidParams,
		AccountNotFound,
		NotAuthenticated,
		NotAuthorized,
		NameNotAvailable,
		EntityFileOperationPending,
		InvalidReceipt
	}

	public class PlayFabError
	{
		public PlayFabErrorCode Error;
		public string ErrorMessage;
	}
}
