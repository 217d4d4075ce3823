/*
 * Runs PlayFab cloud script functions either right away or through a queue that is saved to
 * storage, so calls not yet sent are still there after a restart. Queued calls go out one at a
 * time from the update loop, and only once a connection is reported online. Each queued call is
 * removed from the front of the queue and the queue is saved when PlayFab answers, whether the
 * call succeeded or failed. Direct calls skip the queue and its in-flight flag completely.
 */
using System;
using System.Collections.Generic;

using CoreFramework;
using CoreFramework.Json;

using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;

using UnityEngine;

namespace FrameworkOverlay
{
    public sealed class CloudScriptService : CoreFramework.Service, ISavable, ISerializable
    {
        private const string k_keyScripts = "CloudScripts"; 
        
        private ConnectionService m_connectionService;
        
        /// <summary>
        /// Set while the head of the queue is waiting for a reply, so the next queued call is not
        /// sent until this one finishes.
        /// </summary>
        private bool m_executingScript;
        
        /// <summary>
        /// Updated every time the connection service reports a connection, using its online state
        /// at that moment.
        /// </summary>
        private bool m_canExecuteScript;

        private List<CloudScriptData> m_queuedScripts = new List<CloudScriptData>();
        
        public override void OnCompleteInitialisation()
        {
			m_connectionService = GlobalDirector.Service<ConnectionService>();
            
            m_connectionService.OnConnectionEstablished += () =>
            {
                m_canExecuteScript = m_connectionService.m_isOnline;
            };

            this.RegisterCaching();
        }

        public override void ServiceUpdate()
        {
            // Because the in-flight flag allows only one call at a time, a queued call never
            // overlaps another.
            if (m_canExecuteScript && !m_executingScript)
            {
                ExecuteNextCloudScript();
            }
        }

        public object Serialize()
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>
            {
                { k_keyScripts, m_queuedScripts.SerializeListOfSerializables() }
            };
            
            return dictionary;
        }
        
        public void Deserialize(object data)
        {
            Dictionary<string, object> dictionary = data.AsDictionary();

            if (dictionary.ContainsKey(k_keyScripts))
            {
                // Reloaded entries have no callbacks, so their results are only used to remove
                // them from the queue.
                m_queuedScripts = dictionary.GetValue(k_keyScripts).AsListOfSerializables<CloudScriptData>();
            }
        }

        public void QueueCloudScript(
            string functionName, 
            JsonDictionary functionParameter = null, 
            Action<Dictionary<string, object>> callback = null, Action callbackError = null)
        {
            CloudScriptData cloudScriptData = new CloudScriptData
            {
                m_name = functionName,
                m_parameter = functionParameter,
                m_callback = callback,
                m_callbackError = callbackError
            };
            
            m_queuedScripts.Add(cloudScriptData);
            
            // Saved right away so the new call is kept even if the app stops before it is sent.
            this.Save();
        }
        
        public void ImmediateCloudScript(
            string functionName, 
            JsonDictionary functionParameter = null, 
            Action<Dictionary<string, object>> callback = null, Action callbackError = null)
        {
            // Direct calls never wait for a connection. When the client is not logged in, the
            // error callback runs at once and no request is made.
            if (PlayFabClientAPI.IsClientLoggedIn())
            {
                CloudScriptData cloudScriptData = new CloudScriptData
                {
                    m_name = functionName,
                    m_parameter = functionParameter,
                    m_callback = callback,
                    m_callbackError = callbackError,
                    m_queued = false
                };
            
                ExecuteCloudScript(cloudScriptData);
            }
            else
            {
                callbackError.SafeInvoke();
            }
        }

        private void ExecuteNextCloudScript()
        {
            if (m_queuedScripts.Count > 0)
            {
                m_executingScript = true;
                
                // The entry stays in the list while its request is running. It is removed later
                // from index 0, which must still be this entry.
                CloudScriptData cloudScriptData = m_queuedScripts.GetFirst();
                
                ExecuteCloudScript(cloudScriptData);
            }
        }

        private void MarkAsExecuted()
        {
            if (m_queuedScripts.Count > 0)
            {
                m_queuedScripts.RemoveAt(0);
                
                // The in-flight flag is cleared only when the queue has an entry, so the next
                // update can send the following call.
                m_executingScript = false;
                
                this.Save();
            }
        }

        private void ExecuteCloudScript(CloudScriptData cloudScriptData)
        {
            ExecuteCloudScriptRequest executeCloudScriptRequest = new ExecuteCloudScriptRequest
            {
                FunctionName = cloudScriptData.m_name,
                FunctionParameter = cloudScriptData.m_parameter,
                GeneratePlayStreamEvent = true
            };
            
            PlayFabClientAPI.ExecuteCloudScript(
                executeCloudScriptRequest,
                result =>
                {
                    // Stays null when the function returned nothing. Otherwise the result is
                    // turned back into JSON with PlayFab's serializer and then read into a
                    // dictionary with the framework parser.
                    Dictionary<string, object> responseResult = null;

                    if (result.FunctionResult != null)
                    {
                        string functionResultJson = PlayFabSimpleJson.SerializeObject (result.FunctionResult);
                        responseResult = functionResultJson.Deserialize().AsDictionary();
                    }

                    cloudScriptData.m_callback.SafeInvoke(responseResult);
                    
                    if (cloudScriptData.m_queued)
                    {
                        MarkAsExecuted();
                    }
                },
                error =>
                {
                    Debug.LogErrorFormat("Error while executing {0}: {1}", cloudScriptData.m_name, error.ErrorMessage);
                    
                    cloudScriptData.m_callbackError.SafeInvoke();
                    
                    // A failed queued call is still removed and is not retried.
                    if (cloudScriptData.m_queued)
                    {
                        MarkAsExecuted();
                    }
                });
        }
    }
}
