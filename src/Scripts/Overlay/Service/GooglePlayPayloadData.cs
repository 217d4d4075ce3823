using System.Linq;

using CoreFramework;
using CoreFramework.Json;

namespace FrameworkOverlay
{
    /// <summary>
    /// Handles deserialising the encoded PayloadData field from the Unity Purchasing
    /// </summary>
    public sealed class GooglePlayPayloadData
    {
        // Constants
        private const string k_keyJson = "json";
        private const string k_keySignature = "signature";

        // Interface
        public string m_json { get; private set; }
        public string m_signature { get; private set; }

        /// <summary>
        /// Deserialize the data and populate the json and signature fields
        /// </summary>
        /// <param name="dataString"></param>
        public void Deserialize(string dataString)
        {
            // set defaults
            m_json = string.Empty;
            m_signature = string.Empty;

            // kindle doesn't use google play
            if (!DeviceUtils.IsKindle())
            {
                var googlePlayJSONData = JsonWrapper.Deserialize(dataString);
                var googlePlayJSONDictionary = JsonWrapper.AsDictionary(googlePlayJSONData);

                m_json = JsonWrapper.AsString(JsonWrapper.GetValue(googlePlayJSONDictionary, k_keyJson));
                m_signature = JsonWrapper.AsString(JsonWrapper.GetValue(googlePlayJSONDictionary, k_keySignature));
            }
        }
    }
}
