/*
 * Uploads a dictionary as one JSON file on a PlayFab entity in three steps (initiate, HTTP PUT,
 * finalize), and throttles the attempts against a sliding history of upload times. Initialise must
 * run first to set the entity and the file name, because RequestUpload rejects an empty file name.
 * RequestUpload queues the callbacks and starts ScheduleUpload, which polls through
 * GlobalDirector.WaitFor until the rate limits allow UploadData. The init result leads either to
 * the PUT and finalize path or to an abort and retry. Each of those paths ends in
 * TriggerUploadSuccess or TriggerUploadError, which fire the queued callbacks and clear them all
 * at once.
 */
using System;
using System.Collections.Generic;
using CoreFramework;
using CoreFramework.Json;
using PlayFab;
using PlayFab.EntityModels;
using UnityEngine;

namespace FrameworkOverlay
{
    public sealed class PlayfabFileUploader
    {
        /// <summary>
        /// Multicast handlers for the current upload. Both are cleared when either one fires, so
        /// each registered callback runs at most once per finished upload.
        /// </summary>
        public Action OnUploadSuccess;
        public Action OnUploadError;

        /// <summary>
        /// Retry delay used while an upload is still in flight.
        /// </summary>
        private const float k_uploadTimeSmallDelay = 1.0f;
        /// <summary>
        /// Retry delay used when CanUpload finds that one of the windows in k_limits is full.
        /// </summary>
        private const float k_uploadTimeLongDelay = 6.0f;

        private PlayFab.EntityModels.EntityKey m_entityKey;
        /// <summary>
        /// Holds only the latest requested data. It is serialised when the init call succeeds, so
        /// any request that arrives before then replaces what gets sent.
        /// </summary>
        private Dictionary<string, object> m_dataToUpload;

        /// <summary>
        /// True from ScheduleUpload until the init call returns. While it is set, RequestUpload
        /// does not start a second polling loop.
        /// </summary>
        private bool m_queried = false;
        /// <summary>
        /// True from a successful init until the PUT or finalize result arrives. Requests made
        /// during that time are deferred until it ends.
        /// </summary>
        private bool m_uploading = false;

        private string m_fileName = string.Empty;

        /// <summary>
        /// Times at which uploads were initiated. CanUpload trims this list to the entries inside
        /// the longest window.
        /// </summary>
        private List<DateTime> m_lastQueriesTime = new List<DateTime>();

        #region PUBLIC INTERFACE
        //=================================================

        readonly List<KeyValuePair<TimeSpan, int>> k_limits = new List<KeyValuePair<TimeSpan, int>>() {
            new KeyValuePair<TimeSpan, int>(TimeSpan.FromSeconds(15), 10), // 10 uploads per 15 seconds
            new KeyValuePair<TimeSpan, int>(TimeSpan.FromMinutes(5), 50), // 50 uploads per 5 minutes
            new KeyValuePair<TimeSpan, int>(TimeSpan.FromHours(1), 900) // 900 uploads per hour
        };

        //=================================================
        #endregion

        #region CONSTRUCTORS
        //=================================================
        public PlayfabFileUploader()
        {

        }

        //=================================================
        #endregion

        #region METHODS
        //=================================================
        public void Initialise(string entityID, PlayFab.EntityModels.EntityTypes entityType, string filename = "")
        {
            m_fileName = filename;
            m_entityKey = new PlayFab.EntityModels.EntityKey { Id = entityID, Type = entityType };
        }

        public void RequestUpload(Dictionary<string, object> newData, Action callback, Action callbackError)
        {
            // Without a file name or without data, the request fails at once and no callback is
            // queued.
            if(m_fileName != string.Empty && newData != null)
            {
                m_dataToUpload = newData;
                if(!m_uploading)
                {
                    // When an upload is already scheduled but not yet initiated, new callers and
                    // the new data join that upload instead of starting another one.
                    OnUploadSuccess += callback;
                    OnUploadError += callbackError;
                    if (!m_queried) //if we haven't queried
                    {
                        ScheduleUpload(); // schedule an upload (will see if we can upload or not)
                    }
                }
                else
                {
                    Action requestAfterUpload = () => RequestUpload(newData, callback, callbackError); // the running upload holds older data: ask again once it ends
                    // The deferred request is subscribed to both outcomes, so it is issued again
                    // whether the running upload succeeds or fails. The trigger methods clear the
                    // events before invoking them, so the new request registers on fresh events.
                    OnUploadSuccess += requestAfterUpload;
                    OnUploadError += requestAfterUpload;
                }
            }
            else
            {
                callbackError.SafeInvoke();
            }
        }

        private void ScheduleUpload()
        {
            m_queried = true; //we're going to upload

            var requestNextUpload = true;
            var timeToWait = k_uploadTimeSmallDelay; // stage 1 wait 1 second and try and upload
            // While an upload is running, the loop keeps polling every second until it ends.
            if (!m_uploading) // if we're not currently uploading
            {
                if (CanUpload()) //stage 2 wait 6 seconds before attempting to upload... If we still can't upload, wait some more, don't clog the system, trying to put lots of uploads through
                {
                    requestNextUpload = false;
                    UploadData();
                }
                else 
                {
                    timeToWait = k_uploadTimeLongDelay;
                }
            }
            // The loop stops only once UploadData has been called. OnInitFailed restarts it after
            // a successful abort.
            if (requestNextUpload)
            {
                CoreFramework.GlobalDirector.WaitFor(timeToWait, ScheduleUpload);
            }
        }

        /// <summary>
        /// For each window, counts the stored times newer than now minus the window length. For
        /// example, with 10 uploads in the last 15 seconds the first limit (10 per 15 s) is already
        /// full, so the loop breaks and the method returns false.
        /// </summary>
        private bool CanUpload()
        {
            bool canUpload = true;
            for(int i = 0; i < k_limits.Count; ++i)
            {
                KeyValuePair<TimeSpan, int> limit = k_limits[i];
                List<DateTime> uploadsList = m_lastQueriesTime.FindAll(delegate (DateTime queryTime)
                {
                    return queryTime > DateTime.Now - limit.Key;
                });
                // Only on the last entry, which has the longest window, does the filtered list
                // replace the history, dropping times older than an hour. This happens only when
                // every earlier window has passed.
                if (i == k_limits.Count - 1)
                {
                    m_lastQueriesTime = uploadsList;
                }

                if (uploadsList.Count >= limit.Value)
                {
                    canUpload = false;
                    break;
                }
            }
            return canUpload;
        }

        //=================================================
        #endregion

        #region PRIVATE INTERFACE
        //=================================================
        private void UploadData()
        {
            m_queried = true;
            // The time is recorded when the upload is initiated, before the result is known, so
            // failed attempts also count toward the limits.
            m_lastQueriesTime.Add(DateTime.Now);
            PlayFabEntityAPI.InitiateFileUploads(
                new InitiateFileUploadsRequest()
                {
                    Entity = m_entityKey,
                    FileNames = new List<string>() { m_fileName }
                },
                (InitiateFileUploadsResponse result) =>
                {
                    OnInitFileUpload(result);
                },
                (PlayFabError error) =>
                {
                    OnInitFailed(error);
                });
        }

        private void OnInitFailed(PlayFabError initError)
        {
            m_queried = false;
            // A file operation already pending on the entity blocks a new init. The pending upload
            // of this file is aborted, and then scheduling starts over.
            if (initError.Error == PlayFabErrorCode.EntityFileOperationPending)
            {
                PlayFabEntityAPI.AbortFileUploads(new AbortFileUploadsRequest()
                {
                    Entity = m_entityKey,
                    FileNames = new List<string>() { m_fileName }
                }, (AbortFileUploadsResponse result)=>
                {
                    ScheduleUpload();
                },
                (PlayFabError error)=>
                {
                    Debug.LogError(error.ErrorMessage);
                    TriggerUploadError();
                });
            }
            else
            {
                TriggerUploadError();
            }
        }

        private void OnInitFileUpload(InitiateFileUploadsResponse response)
        {
            m_queried = false;
            m_uploading = true;
            // Serialised here, so this is the data from the latest RequestUpload made before the
            // init succeeded.
            byte[] uploadData = System.Text.Encoding.UTF8.GetBytes(JsonWrapper.Serialize(m_dataToUpload));
            // Only the first upload detail is used, matching the single file name in the init
            // request.
            PlayFab.Internal.PlayFabHttp.SimplePutCall(response.UploadDetails[0].UploadUrl, uploadData, () =>
            {
                // Finalize completes the upload after the PUT. A failure in either the PUT or the
                // finalize ends in TriggerUploadError.
                PlayFabEntityAPI.FinalizeFileUploads(new FinalizeFileUploadsRequest()
                {
                    Entity = m_entityKey,
                    FileNames = new List<string>() { m_fileName }
                },
                    (FinalizeFileUploadsResponse result) =>
                    {
                        TriggerUploadSuccess();
                    },
                    (PlayFabError error) =>
                    {
                        Debug.LogError(error.ErrorMessage);
                        TriggerUploadError();
                    }
                );
            }, error => {
                Debug.LogError(error);
                TriggerUploadError();
            });
        }

        private void TriggerUploadSuccess()
        {
            m_uploading = false;
            // The handlers are copied and both events cleared before invoking. Callbacks that call
            // RequestUpload again therefore subscribe to new events instead of being wiped, and
            // the error handlers for this upload are dropped.
            Action callbacks = OnUploadSuccess;
            OnUploadSuccess = null;
            OnUploadError = null;
            callbacks.SafeInvoke();
        }

        private void TriggerUploadError()
        {
            m_uploading = false;
            // Mirrors TriggerUploadSuccess: the success handlers are dropped and only the error
            // handlers run.
            Action callbacks = OnUploadError;
            OnUploadSuccess = null;
            OnUploadError = null;
            callbacks.SafeInvoke();
        }
        //=================================================
        #endregion
    }
}
