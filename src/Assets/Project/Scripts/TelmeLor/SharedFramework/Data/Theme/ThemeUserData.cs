/*
 * Keeps per-sticker user data for one theme in a map keyed by sticker id. On construction it loads
 * the map from a theme-named JSON file in the cache location, and Save writes it back. Setters
 * create a StickerUserData entry on first use, while getters fall back to null, Vector2.zero or 0
 * for unknown ids.
 */
using System.Collections.Generic;
using CoreFramework;
using CoreFramework.Json;
using UnityEngine;

namespace TelmeLor
{
	public class ThemeUserData : ISerializable
	{
		private const string k_filePathFormat = "theme_scratch_{0}.json";
		private const string k_keyLinks = "Links";
		
		private string m_themeName = string.Empty;
		private Dictionary<string, StickerUserData> m_stickerData = new Dictionary<string, StickerUserData>();

		public ThemeUserData(string themeName)
		{
			m_themeName = themeName;
			
			// The theme name fills the format, so each theme has its own file; Save builds the
			// same name.
			var fileName = string.Format(k_filePathFormat, m_themeName);

			if (FileSystem.DoesFileExist(fileName, FileSystem.Location.Cache))
			{
				Deserialize(JsonWrapper.ParseJsonFile(fileName, FileSystem.Location.Cache));
			}
		}

		/// <summary>
		/// Serializes the whole map to the theme's file; changes made by the setters reach disk
		/// only through this call.
		/// </summary>
		public void Save()
		{
			var data = Serialize();
			var fileName = string.Format(k_filePathFormat, m_themeName);
			JsonFileUtils.SaveDataToJsonFile(fileName, data, FileSystem.Location.Cache, null);
		}

		public void RemoveSticker(string stickerId)
		{
			m_stickerData.Remove(stickerId);
		}

        public bool HasSticker(string stickerId)
        {
            return m_stickerData.ContainsKey(stickerId);
        }

        public StickerUserData GetStickerData(string stickerId)
		{
			StickerUserData userData = null;
            
			if (HasSticker(stickerId))
			{
				userData = m_stickerData[stickerId];
			}

			return userData;
		}

		public Vector2 GetStickerPosition(string stickerId)
		{
			var sud = GetStickerData(stickerId);
			if (sud != null)
			{
				return sud.m_position;
			}
			return Vector2.zero;
		}

		public int GetStickerPriority(string stickerId)
		{
			var sud = GetStickerData(stickerId);
			if (sud != null)
			{
				return sud.m_priority;
			}
			return 0;
		}

		/// <summary>
		/// Creates and registers the entry when it is missing, so this also adds a new sticker.
		/// </summary>
		public void SetStickerPosition(string stickerId, Vector2 position)
		{
			var sud = GetStickerData(stickerId);
			if (sud == null)
			{
				sud = new StickerUserData(stickerId);
				m_stickerData.Add(stickerId, sud);
			}
            
			sud.m_position = position;
		}

		public void SetStickerPriority(string stickerId, int priority)
		{
			var sud = GetStickerData(stickerId);
			if (sud == null)
			{
				sud = new StickerUserData(stickerId);
				m_stickerData.Add(stickerId, sud);
			}
            
			sud.m_priority = priority;
		}

		#region Serializer

		/// <summary>
		/// One JSON entry per sticker, keyed by its id.
		/// </summary>
		public virtual object Serialize()
		{
			JsonDictionary json = new JsonDictionary();
			{
				foreach (var kvp in m_stickerData)
				{
					json.Add(kvp.Key, kvp.Value.Serialize());
				}
			}

			return json;
		}

		public virtual void Deserialize(object data)
		{
			// Adds into the existing map with Dictionary.Add, which throws if an id is already
			// present. It therefore expects a map with no matching ids, as in the constructor.
			Dictionary<string, object> dictionary = JsonWrapper.AsDictionary(data, true);
			{
				foreach (var kvp in dictionary)
				{
					StickerUserData sud = new StickerUserData(kvp.Key);
					sud.Deserialize(kvp.Value);
					m_stickerData.Add(kvp.Key, sud);
				}
			}
		}

		#endregion
	}
}
