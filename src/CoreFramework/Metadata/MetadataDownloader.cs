using System.Collections.Generic;
using System.IO;
using UnityEngine;

using CoreFramework.Json;

namespace CoreFramework
{
	/// <summary>
	/// Loads a metadata type from a file got through the ResourceDownloaderService (m_resourceID);
	/// when it has none, from the copy shipped in Resources (m_dataPath)
	/// </summary>
	public abstract class MetadataDownloader<T> : MetadataLoader<T> where T : class, IMetaDataSerializable, new()
	{
		protected string m_resourceID = string.Empty;
		protected FileType m_fileType = FileType.SingleFile;

		protected override void LoadItems()
		{
			GlobalDirector.Service<ResourceDownloaderService>().RequestJsonFile(m_resourceID, OnFileReceived);
		}

		private void OnFileReceived(object json)
		{
			if (json == null)
			{
				TextAsset shippedFile = Resources.Load<TextAsset>(Path.ChangeExtension(m_dataPath, null));
				if (shippedFile != null)
				{
					json = JsonWrapper.ParseJsonFromTextAsset(shippedFile);
				}
			}

			Dictionary<string, object> items = JsonWrapper.AsDictionary(json);
			if (items != null)
			{
				foreach (KeyValuePair<string, object> item in items)
				{
					AddItem(item.Key, item.Value);
				}
			}

			OnDataLoaded.SafeInvoke();
		}
	}
}
