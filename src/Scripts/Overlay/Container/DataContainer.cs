/*
 * Keeps a local copy of one player's keyed data and syncs it with a remote store through delegates
 * that the owner assigns. Writes go to pending updates, which are merged at once into the cache
 * and into a server queue. On a later Update the remote copy is fetched, the queued changes are
 * laid over it, and the result is uploaded only if it differs. A separate path re-downloads the
 * cache when it is marked dirty, waiting at least one second after a failed try. Success and error
 * callbacks are one-shot, and each trigger drops both.
 */
using System;
using System.Collections.Generic;
using CoreFramework;
using CoreFramework.Json;
using UnityEngine;

namespace FrameworkOverlay
{
	public sealed class DataContainer
	{
		//=====VARIABLES=====
		private readonly TimeSpan k_tryInterval = TimeSpan.FromSeconds(1);

		public Dictionary<string, object> m_cachedData = new Dictionary<string, object>();
		public Dictionary<string, object> m_pendingUpdates = new Dictionary<string, object>();
		public Dictionary<string, object> m_serverUpdates = new Dictionary<string, object>();

		public DateTime m_lastTry = DateTime.MinValue;
		public bool m_updatingData;
		public bool m_cachingData;
		public bool m_cacheDirty;
		public bool m_requestedData;
		public string m_playerID = string.Empty;
		public string m_fileName = string.Empty;

		//=====DELEGATES=====
		public event Action<bool> OnDataUpdated;
		public event Action<Dictionary<string, object>> OnDataUpdatedSuccess;
		public event Action OnDataUpdatedError;

		public Action<Action<bool>> UploadData;
		public Action<string, Action<Dictionary<string, object>>, Action> RetrieveData;
		public Action SaveData;

		//=====FUNCTIONS=====
		public void Update()
		{
			bool requestedUpdate = false;
			// Pending updates are folded in first. The server queue is pushed only on a frame
			// where nothing is pending and no upload is running.
			if (UploadData != null && m_pendingUpdates.Count > 0 && !m_updatingData)
			{
				requestedUpdate = true;
				RequestServerUpdate();
			}
			else if (UploadData != null && m_serverUpdates.Count > 0 && !m_updatingData)
			{
				UpdateData();
			}

			// m_lastTry is MinValue after a good fetch and Now after a failure. For example, a
			// failure at 12:00:00.4 blocks the next refresh until after 12:00:01.4.
			if (requestedUpdate == false && m_playerID != null && m_cacheDirty && m_cachingData == false && (m_lastTry + k_tryInterval) < DateTime.Now)
			{
				m_cachingData = true;
				RetrieveData.SafeInvoke(m_playerID,
				   (dictionary) =>
				   {
					   m_cachingData = false;
					   CacheData(dictionary);
					   SaveData.SafeInvoke();
				   },
				   () =>
				   {
					   m_cachingData = false;
					   TriggerError();
				   });
			}
		}

		public void AddPendingUpdates(string key, Dictionary<string, object> value)
		{
			// A value stored under an existing key replaces the whole entry. During an upload the
			// change waits in pending, and the upload's retrieve callback merges it.
			m_pendingUpdates.AddOrUpdate(key, value);

			if (m_updatingData == false)
			{
				RequestServerUpdate();
			}
		}

		public void Validate()
		{
			if (m_cachedData == null)
			{
				m_cachedData = new Dictionary<string, object>();
			}

			if (m_serverUpdates == null)
			{
				m_serverUpdates = new Dictionary<string, object>();
			}
		}

		public void CacheData(Dictionary<string, object> dictionary)
		{
			// Resetting m_lastTry lets the next dirty refresh run without waiting.
			m_cachedData = new Dictionary<string, object>(dictionary);
			m_lastTry = DateTime.MinValue;
			TriggerSuccess();
		}

		public void TriggerSuccess()
		{
			m_cacheDirty = false;
			m_requestedData = false;
			// Error listeners are dropped on success, so each request gets only one of the two
			// outcomes.
			OnDataUpdatedError = null;

			if (OnDataUpdatedSuccess != null)
			{
				var action = OnDataUpdatedSuccess;
				OnDataUpdatedSuccess = null;

				action(m_cachedData);
			}
		}

		public void TriggerError()
		{
			m_requestedData = false;
			m_lastTry = DateTime.Now;
			OnDataUpdatedSuccess = null;

			if (OnDataUpdatedError != null)
			{
				var action = OnDataUpdatedError;
				OnDataUpdatedError = null;
				action();
			}
		}

		public void Clear()
		{
			m_cachedData.Clear();
			m_pendingUpdates.Clear();
			m_serverUpdates.Clear();

			m_lastTry = DateTime.MinValue;
			m_cacheDirty = false;
			m_cachingData = false;
			m_updatingData = false;
			m_requestedData = false;
			m_playerID = string.Empty;

			OnDataUpdatedSuccess = null;
			OnDataUpdatedError = null;
		}

		//=====HELPER FUNCTIONS=====
		void RequestServerUpdate()
		{
			// The cache is updated so reads see the change at once. The server queue keeps the
			// change until an upload succeeds.
			m_cachedData.AddOrUpdate(m_pendingUpdates);
			m_serverUpdates.AddOrUpdate(m_pendingUpdates);
			m_pendingUpdates.Clear();

			SaveData.SafeInvoke();
		}

		void UpdateData()
		{
			m_updatingData = true;
			RetrieveData.SafeInvoke(m_playerID,
			   dictionary =>
			   {
				   // Pending writes are folded in first so they are part of the overlay. For
				   // example, server {a:1,b:2} with queued {b:5} gives {a:1,b:5}, whose JSON
				   // differs, so it is uploaded. With queued {b:2} nothing is sent and the result
				   // counts as success.
				   RequestServerUpdate();
				   m_cachedData = new Dictionary<string, object>(dictionary);
				   m_cachedData.AddOrUpdate(m_serverUpdates);

				   string localDataJson = JsonWrapper.Serialize(m_cachedData);
				   string serverDataJson = JsonWrapper.Serialize(dictionary);

				   if (localDataJson != serverDataJson)
				   {
					   	UploadData.SafeInvoke((success) =>
				   		{
					   		OnDataUploaded(success, true);
					   		return;
				   		});
				   }
				   else
				   {
					   OnDataUploaded(true, true);
				   }
			   },
			   () =>
			   {
				   // A failed fetch keeps m_serverUpdates, so the next Update tries again.
				   OnDataUploaded(false, false);
			   });
		}

		private void OnDataUploaded(bool success, bool clearUpdates)
		{
			m_updatingData = false;

			if (success)
			{
				m_serverUpdates.Clear();
				SaveData.SafeInvoke();
			}

			OnDataUpdated.SafeInvoke(success);
			// Listeners are removed after one call, so callers must subscribe again for each sync.
			OnDataUpdated = null;
		}
	}
}
