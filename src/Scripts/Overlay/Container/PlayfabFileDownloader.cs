/*
 * Downloads a JSON file that belongs to a PlayFab entity and returns it as a dictionary.
 * DownloadData stores the two callbacks and requests the entity's file metadata. It then picks a
 * file and fetches its text through the web request service, passing the checksum with its quotes
 * removed. An unusable key, a request failure or a parse failure ends in the error callback.
 * Finding no file counts as success with an empty dictionary.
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
	public sealed class PlayfabFileDownloader
	{
		//=====VARIABLES=====
		private EntityKey m_entityKey;
		private string m_fileName = string.Empty;
		private Action<Dictionary<string, object>> m_downloadSuccessCallback;
		private Action m_downloadErrorCallback;

		private WebRequestService m_webRequestService;

		//=====FUNCTIONS=====
		public PlayfabFileDownloader(string entityID, EntityTypes entityType, string filename = "")
		{
			m_webRequestService = GlobalDirector.Service<WebRequestService>();

			m_fileName = filename;
			m_entityKey = new EntityKey()
			{
				Id = entityID,
				Type = entityType,
			};
		}

		public void DownloadData(Action<Dictionary<string, object>> callback, Action callbackError)
		{
			// The callbacks are kept in fields, so a second call made before the first finishes
			// replaces them.
			m_downloadSuccessCallback = callback;
			m_downloadErrorCallback = callbackError;

			if (m_entityKey != null)
			{
				PlayFabEntityAPI.GetFiles(new GetFilesRequest
				{
					Entity = m_entityKey,
				},
				OnGetFileMeta,
				(error) =>
				{
					Debug.LogError(error.ErrorMessage);
					m_downloadErrorCallback.SafeInvoke();
				});
			}
			else
			{
				m_downloadErrorCallback.SafeInvoke();
			}
		}

		//=====HELPER FUNCTIONS=====
		#region Getting Meta And File Info //
		void OnGetFileMeta(GetFilesResponse result)
		{
			bool found = false;
			foreach (var kvp in result.Metadata)
			{
				// With an empty file name the first listed file is taken. Otherwise only an exact
				// key match is used.
				if (m_fileName != string.Empty && kvp.Key != m_fileName)
				{
					continue;
				}
				found = true;
				GetActualFile(kvp.Value);
				break;
			}

			if (!found)
			{
				m_downloadSuccessCallback.SafeInvoke(new JsonDictionary());
			}
		}

		void GetActualFile(GetFileMetadata fileData)
		{
			m_webRequestService.RequestText(fileData.DownloadUrl, fileData.Checksum.Replace("\"", string.Empty),
					(stringData) =>
					{
						try
						{
							// Text that does not parse as JSON is caught below and reported
							// through the error callback.
							var dictionary = JsonWrapper.AsDictionary(JsonWrapper.Deserialize(stringData), true);
							m_downloadSuccessCallback.SafeInvoke(dictionary);
						}
						catch (Exception e)
						{
							Debug.LogError(e.Message);
							m_downloadErrorCallback.SafeInvoke();
						}
					},
					() =>
					{
						Debug.LogError("GetActualFile - RequestText didn't work - " + m_fileName);
						m_downloadErrorCallback.SafeInvoke();
					});
		}
		#endregion
	}
}
