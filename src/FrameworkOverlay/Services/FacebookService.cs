// The Facebook sign-in of this service is a sign-in service stand-in (no Facebook SDK here): it always answers
// "not signed in", so the player's Facebook ID, name and first name stay empty and the service never connects.
using CoreFramework;
using UnityEngine;

namespace FrameworkOverlay
{
	/// <summary>
	/// The player's Facebook account: identity, picture and invitations
	/// </summary>
	public sealed class FacebookService : ConnectedService
	{
		private const string k_pictureIDFormat = "Facebook/{0}.jpg";
		private const string k_pictureURLFormat = "https://graph.facebook.com/{0}/picture?type=large";

		public string m_facebookID = string.Empty;
		public string m_username = string.Empty;
		public string m_firstNameShort = string.Empty;

		public bool Supported()
		{
			// Sign-in stand-in: Facebook sign-in is not available on this device
			return false;
		}

		public string CachePictureID(string facebookID)
		{
			string pictureID = string.Format(k_pictureIDFormat, facebookID);
			GlobalDirector.Service<ResourceDownloaderService>().AddResourceURL(pictureID, string.Format(k_pictureURLFormat, facebookID));
			return pictureID;
		}

		public void InviteFriends()
		{
			// Sign-in stand-in: nobody is signed in to invite friends from
			Debug.Log("Facebook: not signed in, no friends to invite");
		}
	}
}
