/*
 * Keeps a local copy of the player's messages, fetched with the server's getMessages cloud script,
 * and shows them one at a time as info popups, asking the server to remove each one shown.
 * CheckNewMessages refreshes the list and DisplayFirstMessage consumes its head; both report the
 * count left to their callback. SendMessage passes a message to another player through
 * sendMessage.
 */
using System;
using System.Collections.Generic;
using CoreFramework;
using CoreFramework.Json;

namespace FrameworkOverlay
{
	/// <summary>
	/// Messages between players (game invites), kept by the server and reached through its cloud functions
	/// </summary>
	public sealed class UserMessageService : Service
	{
		private const string k_keyMessages = "Messages";
		private const string k_keyID = "ID";
		private const string k_keyType = "Type";
		private const string k_keyData = "Data";
		private const string k_keyPlayerID = "playerID";

		private CloudScriptService m_cloudScriptService;
		private PopupService m_popupService;
		private List<Dictionary<string, object>> m_messages = new List<Dictionary<string, object>>();

		public override void OnCompleteInitialisation()
		{
			m_cloudScriptService = GlobalDirector.Service<CloudScriptService>();
			m_popupService = GlobalDirector.Service<PopupService>();
		}

		public void CheckNewMessages(Action<int> callback)
		{
			m_cloudScriptService.ImmediateCloudScript("getMessages", null, (dictionary) =>
			{
				// A null answer empties the list; on failure the previous list and its count are
				// kept.
				m_messages = dictionary?.GetValue(k_keyMessages).AsList<Dictionary<string, object>>() ?? new List<Dictionary<string, object>>();
				callback.SafeInvoke(m_messages.Count);
			},
			() => callback.SafeInvoke(m_messages.Count));
		}

		public void DisplayFirstMessage(Action<int> callback)
		{
			if (m_messages.Count > 0)
			{
				Dictionary<string, object> message = m_messages[0];
				m_messages.RemoveAt(0);
				// The type names the texts: a GameInvite message uses the Framework IDs
				// GameInviteHeader and GameInviteBody, and the body is formatted with the
				// message's GameID, or an empty string when that key is absent.
				string type = message.GetValue(k_keyType).AsString();
				Dictionary<string, object> data = message.GetValueOrDefault(k_keyData, new JsonDictionary()).AsDictionary();

				PopupView popup = m_popupService.QueuePopup(PopupIdentifiers.k_popupInfo);
				popup.SetHeaderText((type + "Header").LocaliseFramework());
				popup.SetBodyText((type + "Body").LocaliseFramework(data.GetValueOrDefault(UserMessageIdentifiers.k_keyGameID, string.Empty)));

				// The removal is queued rather than run at once, and the message has already left
				// the local list.
				m_cloudScriptService.QueueCloudScript("removeMessage", new JsonDictionary { { k_keyID, message.GetValue(k_keyID) } });
			}
			// Runs whether or not a message was shown; with an empty list it reports 0.
			callback.SafeInvoke(m_messages.Count);
		}

		public void SendMessage(string playerID, string messageType, Dictionary<string, object> data, Action<bool> callback)
		{
			JsonDictionary parameter = new JsonDictionary { { k_keyPlayerID, playerID }, { k_keyType, messageType }, { k_keyData, data } };
			m_cloudScriptService.ImmediateCloudScript("sendMessage", parameter, (dictionary) => callback.SafeInvoke(true), () => callback.SafeInvoke(false));
		}
	}
}
