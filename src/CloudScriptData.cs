/*
 * Describes one cloud script call that the queue service can save and reload. Only the function
 * name and its parameters are written out, so a reloaded entry has no callbacks and keeps the
 * default queued flag.
 */
using System;
using System.Collections.Generic;

using CoreFramework.Json;
using PlayFab.ClientModels;
using UnityEngine;

namespace CoreFramework
{
    public sealed class CloudScriptData : ISerializable
    {
        private const string k_name = "Name";
        
        private const string k_parameter = "Parameter";
        
        public string m_name = String.Empty;
        
        public Dictionary<string, object> m_parameter;
        
        public Action<Dictionary<string, object>> m_callback;
        
        public Action m_callbackError;
        
        /// <summary>
        /// True for calls that go through the saved queue. Finished calls are then removed from the
        /// head of that queue.
        /// </summary>
        public bool m_queued = true;
        
        public object Serialize()
        {
            JsonDictionary dictionary = new JsonDictionary();
            
            dictionary[k_name] = m_name;
            dictionary[k_parameter] = m_parameter;
            
            return dictionary;
        }

        public void Deserialize(object data)
        {
            Dictionary<string, object> dictionary = data.AsDictionary();
            
            m_name = dictionary.GetValueOrDefault(k_name, String.Empty).AsString();
            // A missing name falls back to an empty string.
            m_parameter = dictionary.GetValueOrDefault(k_parameter).AsDictionary();
        }
    }
}
