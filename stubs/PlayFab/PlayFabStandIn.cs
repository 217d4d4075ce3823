// Stand-in test hooks on the PlayFab server (the game's server is not available here): its reachability, whether it accepts receipts, the cloud script calls it received and the friends its functions give.
using System.Collections.Generic;

namespace PlayFab
{
	public static class PlayFabStandIn
	{
		public static bool Reachable = true;
		public static bool ReceiptsAccepted = false;

		// The cloud script calls the server received, in order: the function name and its JSON arguments.
		public static readonly List<string> CloudScriptCalls = new List<string>();

		// As the server's friend functions would: the logged-in account gets that account as a friend, with its tags
		// ("request": it asks to be the player's friend).
		public static void AddFriend(string friendPlayFabId, params string[] tags)
		{
			Internal.PlayFabServer.AddFriend(friendPlayFabId, tags);
		}
	}
}
