/*
 * Queues GET requests and sends them one at a time, in order. Queue appends a Request with a new
 * ID. ServiceUpdate moves the head of the pending list into m_activeRequest and starts the Send
 * coroutine. Send clears m_activeRequest once the response arrives, so a later update can start
 * the next request. SetBlockingRequest moves a pending request to the head, and CancelRequest
 * drops it from the list or aborts it in flight; a cancelled request runs neither callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;

namespace CoreFramework
{
	/// <summary>
	/// Runs web requests one at a time, in order; a blocking request goes before the others
	/// </summary>
	public sealed class WebRequestService : Service
	{
		private sealed class Request
		{
			public int m_id;
			public string m_url;
			public Action<UnityWebRequest> m_onSuccess;
			public Action m_onError;
			public UnityWebRequest m_webRequest;
			public bool m_cancelled;
		}

		private readonly List<Request> m_pendingRequests = new List<Request>();
		private Request m_activeRequest;
		/// <summary>
		/// IDs start at 1 and rise by one per queued request, so 0 is never returned as an ID.
		/// </summary>
		private int m_nextRequestID = 1;

		public override void ServiceUpdate()
		{
			// Only one request is in flight at a time; the next one starts on the first update
			// after Send clears m_activeRequest.
			if (m_activeRequest == null && m_pendingRequests.Count > 0)
			{
				m_activeRequest = m_pendingRequests[0];
				m_pendingRequests.RemoveAt(0);
				GlobalDirector.ExecuteCoroutine(Send(m_activeRequest));
			}
		}

		public int RequestText(string url, string checksum, Action<string> callback, Action callbackError)
		{
			return Queue(url, (webRequest) => callback.SafeInvoke(webRequest.downloadHandler.text), callbackError);
		}

		public int RequestData(string url, string checksum, Action<byte[]> callback, Action callbackError)
		{
			return Queue(url, (webRequest) => callback.SafeInvoke(webRequest.downloadHandler.data), callbackError);
		}

		/// <summary>
		/// Does nothing for an ID that is active, finished or unknown; the moved request becomes
		/// the next to start.
		/// </summary>
		public void SetBlockingRequest(int requestID)
		{
			Request request = m_pendingRequests.Find((pending) => pending.m_id == requestID);
			if (request != null)
			{
				m_pendingRequests.Remove(request);
				m_pendingRequests.Insert(0, request);
			}
		}

		public void CancelRequest(int requestID)
		{
			m_pendingRequests.RemoveAll((pending) => pending.m_id == requestID);
			if (m_activeRequest != null && m_activeRequest.m_id == requestID)
			{
				// The flag is set before Abort so that Send skips both callbacks when
				// SendWebRequest returns.
				m_activeRequest.m_cancelled = true;
				m_activeRequest.m_webRequest.Abort();
			}
		}

		private int Queue(string url, Action<UnityWebRequest> onSuccess, Action onError)
		{
			Request request = new Request()
			{
				m_id = m_nextRequestID++,
				m_url = url,
				m_onSuccess = onSuccess,
				m_onError = onError
			};
			m_pendingRequests.Add(request);
			return request.m_id;
		}

		private IEnumerator Send(Request request)
		{
			UnityWebRequest webRequest = UnityWebRequest.Get(request.m_url);
			request.m_webRequest = webRequest;
			yield return webRequest.SendWebRequest();

			// Cleared before the callbacks, so a request queued from a callback starts on a
			// following update.
			m_activeRequest = null;
			if (!request.m_cancelled)
			{
				if (webRequest.result == UnityWebRequest.Result.Success)
				{
					request.m_onSuccess(webRequest);
				}
				else
				{
					request.m_onError.SafeInvoke();
				}
			}

			// Disposed only after the callbacks, which read the download handler's text or data
			// within their call.
			webRequest.Dispose();
		}
	}
}
