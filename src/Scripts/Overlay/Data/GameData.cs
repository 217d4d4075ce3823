/*
 * Builds one game's catalogue entry from a parsed JSON object through the IMetaDataSerializable
 * interface. Deserialize reads the text fields with empty or derived defaults. It then works out
 * whether the game is visible on the current store and in the current game, which languages it
 * supports, and whether it can be cross-promoted. m_id is not read from the data, so callers must
 * set it before Deserialize, because the default description key is built from it. The running
 * game's ID from GameSettings is shared by the visibility and cross-promotion checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using CoreFramework;
using CoreFramework.Json;

namespace FrameworkOverlay
{
    /// <summary>
    /// Data object containing game information
    /// Retrieved from json file uploaded to CloudContent in a PublisherMaster
    /// </summary>
    public sealed class GameData : IMetaDataSerializable
    {
        // Keys
        private const string k_keyName = "Name";
        private const string k_keyPictureID = "PictureID";
        /// <summary>
        /// Default description key when the data has none; with m_id "abc" it yields
        /// "abc_Description".
        /// </summary>
        private const string k_descriptionFormat = "{0}_Description";
        private const string k_keyDescription = "Description";
        private const string k_keyURLGoogle = "URLGoogle";
        private const string k_keyURLApple = "URLApple";
        private const string k_keyURLAmazon = "URLAmazon";
        private const string k_keyLanguages = "Languages";
        private const string k_keyHideFrom = "HideFrom";
        private const string k_keyHideCrossPromo = "HideCrossPromo";

        // Interface
        public string m_id { get; set; }
        public string m_name { get; private set; }
        public string m_pictureID { get; private set; }
        public string m_description { get; private set; }
        public string m_urlGoogle { get; private set; }
        public string m_urlApple { get; private set; }
        public string m_urlAmazon { get; private set; }
        public List<SystemLanguage> m_supportedLanguages { get; private set; }
        /// <summary>
        /// False when the data hides this game from the current device's store or from the running
        /// game.
        /// </summary>
        public bool m_visible { get; private set; }
        /// <summary>
        /// Never true while m_visible is false; see the cross promo parsing at the end of
        /// Deserialize.
        /// </summary>
        public bool m_crossPromo { get; private set; }

        // IMetaDataSerializable
        public object Serialize()
        {
            return null;
        }
        public void Deserialize(object data)
        {
            Dictionary<string, object> dataDictionary = JsonWrapper.AsDictionary(data);

            m_name = JsonWrapper.AsString(JsonWrapper.GetValueOrDefault(dataDictionary, k_keyName, string.Empty));
            m_pictureID = JsonWrapper.AsString(JsonWrapper.GetValueOrDefault(dataDictionary, k_keyPictureID, string.Empty));
            m_description = JsonWrapper.AsString(JsonWrapper.GetValueOrDefault(dataDictionary, k_keyDescription, string.Format(k_descriptionFormat, m_id)));
            m_urlGoogle = JsonWrapper.AsString(JsonWrapper.GetValueOrDefault(dataDictionary, k_keyURLGoogle, string.Empty));
            m_urlApple = JsonWrapper.AsString(JsonWrapper.GetValueOrDefault(dataDictionary, k_keyURLApple, string.Empty));
            m_urlAmazon = JsonWrapper.AsString(JsonWrapper.GetValueOrDefault(dataDictionary, k_keyURLAmazon, string.Empty));

            // Parse the hide from visibility
            var currentGameID = GameSettings.Instance().m_gameID;
            // Defaults to visible; only a HideFrom entry can clear it.
            m_visible = true;
            if (dataDictionary.ContainsKey(k_keyHideFrom))
            {
                var hideFrom = JsonWrapper.AsList<string>(JsonWrapper.GetValue(dataDictionary, k_keyHideFrom));
                // Kindle devices check the Amazon store key and all others check the Google one,
                // so a HideFrom list holding only the Google key hides the game everywhere except
                // on Kindle.
                if(DeviceUtils.IsKindle())
                {
                    m_visible = !hideFrom.Contains(DeviceUtils.k_keyStoreAmazon);
                }
                else
                {
                    m_visible = !hideFrom.Contains(DeviceUtils.k_keyStoreGoogle);
                }

                // Listing the running game's ID hides the entry in that game whatever the store,
                // on top of the store check above.
                m_visible &= !hideFrom.Contains(currentGameID);
            }

            // Parse the languages supported
            m_supportedLanguages = new List<SystemLanguage> { SystemLanguage.English };
            // English is always kept as the first entry, and listed languages are added after it
            // through AddUnique.
            if (dataDictionary.ContainsKey(k_keyLanguages))
            {
                var languagesSupported = JsonWrapper.AsEnumList<SystemLanguage>(JsonWrapper.GetValue(dataDictionary, k_keyLanguages));
                foreach (var language in languagesSupported)
                {
                    m_supportedLanguages.AddUnique(language);
                }
            }

            // Parse cross promo hide 
            m_crossPromo = m_visible;
            // Only visible games are checked, so a hidden game keeps m_crossPromo false, and a
            // visible one loses it when HideCrossPromo lists the running game's ID.
            if(m_crossPromo && dataDictionary.ContainsKey(k_keyHideCrossPromo))
            {
                var hideCrossPromo = JsonWrapper.AsList<string>(JsonWrapper.GetValue(dataDictionary, k_keyHideCrossPromo));
                m_crossPromo = !hideCrossPromo.Contains(currentGameID);
            }
        }
    }
}
