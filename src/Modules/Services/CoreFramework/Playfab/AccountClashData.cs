using System.Collections.Generic;
using CoreFramework.Json;

namespace FrameworkOverlay
{
    /// <summary>
    /// Summary of one of two accounts that clash (its profile name and its global bank), shown for the player to choose
    /// </summary>
    public sealed class AccountClashData
    {
        private const string k_bankLineFormat = "{0}: {1}";

        public string m_displayName;
        public string m_accountInfo = string.Empty;

        public AccountClashData(string displayName)
        {
            m_displayName = displayName;
        }

        public void Deserialize(Dictionary<string, object> globalData, Dictionary<string, object> bankData)
        {
            List<string> lines = new List<string>();

            if (globalData != null && globalData.ContainsKey(ProfileService.k_keyProfile))
            {
                Dictionary<string, object> profile = globalData[ProfileService.k_keyProfile].AsDictionary();
                if (profile.ContainsKey(ProfileService.k_keyDisplayName))
                {
                    lines.Add(profile[ProfileService.k_keyDisplayName].AsString());
                }
            }

            // The server's getGlobalBank may answer with no result
            if (bankData != null)
            {
                foreach (KeyValuePair<string, object> currency in bankData)
                {
                    lines.Add(string.Format(k_bankLineFormat, currency.Key, currency.Value));
                }
            }

            m_accountInfo = string.Join("\n", lines);
        }
    }
}
