// The real-time matches of this service are a sign-in service stand-in (no multiplayer SDK here): a match request is
// always cancelled, as nobody is signed in to play with.
using CoreFramework;
using UnityEngine;

namespace FrameworkOverlay
{
	/// <summary>
	/// Real-time matches against friends
	/// </summary>
	public sealed class MultiplayerService : Service
	{
		public void CreateFriendRealtimeMatchRequest(string playerID)
		{
			// Sign-in stand-in: the match request is cancelled
			Debug.Log("Multiplayer: not signed in, match request with " + playerID + " cancelled");
		}
	}
}
