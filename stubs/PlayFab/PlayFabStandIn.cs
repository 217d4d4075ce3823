// Stand-in test hook for the PlayFab server's reachability (the game's server is not available here).
namespace PlayFab
{
	public static class PlayFabStandIn
	{
		public static bool Reachable = true;
	}
}
