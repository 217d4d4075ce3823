// Stand-in for the PlayFab SDK's error type and error codes (the game's server is not available here).
namespace PlayFab
{
	public enum PlayFabErrorCode
	{
		Unknown,
		ConnectionError,
		InvalidParams,
		AccountNotFound,
		NotAuthenticated,
		NotAuthorized,
		NameNotAvailable,
		EntityFileOperationPending,
		InvalidReceipt,
		ServiceUnavailable
	}

	public class PlayFabError
	{
		public PlayFabErrorCode Error;
		public string ErrorMessage;
	}
}
