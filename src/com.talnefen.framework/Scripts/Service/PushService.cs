/*
 * Sends push messages to other players by calling the "messagePlayer" cloud script with the target
 * ID, title, text and a data dictionary stamped with the sender's display name. Listeners register
 * through CallWhenPushReceived, which also hands them any message data currently held, and
 * ClearNotification drops that data. OnCompleteInitialisation must run before SendPushMessage,
 * because it fetches the profile and cloud script services.
 */
using System;
using System.Collections.Generic;
using CoreFramework;
using CoreFramework.Json;

namespace FrameworkOverlay
{
    /// <summary>
    /// Key names for entries in a push message's data dictionary; SendPushMessage fills in Sender
    /// itself.
    /// </summary>
    public class PushIdentifiers
    {
        public const string k_pushType = "Type";
        public const string k_pushSender = "Sender";
        public const string k_pushChallenge = "Challenge";

    }

    public sealed class PushService : Service
    {
        public const string k_keyDevicePushPlayfabAccountID = "DevicePushPlayfabAccountID";
        public const string k_keyDevicePushToken = "DevicePushToken";

        private event Action<Dictionary<string, string>> OnPushMessageReceived;

        private ConnectionService m_connectionService;
        private CloudScriptService m_cloudScriptService;
        private LoginService m_loginService;
        private ProfileService m_profileService;

        private string m_pushToken = string.Empty;
        private string m_lastMsg = string.Empty;

        private Dictionary<string, string> m_messageData;

        public override void OnCompleteInitialisation()
        {
            m_connectionService = GlobalDirector.Service<ConnectionService>();
            m_cloudScriptService = GlobalDirector.Service<CloudScriptService>();
            m_loginService = GlobalDirector.Service<LoginService>();
            m_profileService = GlobalDirector.Service<ProfileService>();

            base.OnCompleteInitialisation();
        }

        public void SendPushMessage(string targetID, string messageTitle,
            string messageText, Dictionary<string, string> messageData = null)
        {
            // A null argument is replaced so that the sender can always be added; a dictionary
            // passed in is written to directly.
            if (messageData == null)
            {
                messageData = new Dictionary<string, string>();
            }

            // Overwrites any Sender value the caller set with the local display name.
            messageData.AddOrUpdate(PushIdentifiers.k_pushSender, m_profileService.GetDisplayName());

            m_cloudScriptService.ImmediateCloudScript(
                "messagePlayer",
                new JsonDictionary()
                {
                    { "targetId", targetID },
                    { "messageTitle", messageTitle },
                    { "messageText", messageText },
                    { "messageData", messageData },
                },
                null, null);
        }

        public void CallWhenPushReceived(Action<Dictionary<string, string>> callback)
        {
            OnPushMessageReceived += callback;

            // A listener that subscribes after data is already held still receives it straight
            // away.
            if (m_messageData != null)
            {
                callback.SafeInvoke(m_messageData);
            }
        }

        public void CancelCallback(Action<Dictionary<string, string>> callback)
        {
            OnPushMessageReceived -= callback;
        }

        public void ClearNotification()
        {
            m_messageData = null;
        }
    }
}
