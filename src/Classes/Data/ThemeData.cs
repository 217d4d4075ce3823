/*
 * Holds one theme's metadata and converts it to and from a JSON dictionary. Deserialize always
 * reads the image name, but reads the other keys only when present, so earlier values survive when
 * they are missing. It derives m_themeName by stripping "Theme_" from m_id, so m_id must be set
 * before Deserialize for the name to be filled. Sticker entries pair a name with a target position
 * that ThemeController uses for snapping.
 */
using CoreFramework;
using CoreFramework.Json;
using UnityEngine;
using System.Collections.Generic;

namespace TelmeLor
{
	public sealed class ThemeData : IMetaDataSerializable
	{
		public const string k_Prefix = "Theme_";
		public const string k_NameFormat = "Theme_{0}";

		// Properties
		public string m_id { get; set; }
		public int m_index { get; private set; }		// Scene Index in editor
		public string m_imageName { get; set; }
		public string m_themeName { get; set; }

        public int m_unlockValue { get; set; }

		public string m_themeTitle { get; set; }
		public Color m_themeButtonColour { get; set; }
		public int m_themeIndex { get; set; }

		public List<StickerData> m_stickerData = new List<StickerData>();

		/// <summary>
		/// For example, "Theme_3" gives 3. The first k_Prefix.Length characters are cut without
		/// checking that they match.
		/// </summary>
		public static int GetThemeIndex(string themeID)
		{
			// Remove 'Theme_' from name to convert to int.
			return themeID.Substring(k_Prefix.Length).AsInt();
		}
		/// <summary>
		/// The inverse: 3 gives "Theme_3".
		/// </summary>
		public static string GetThemeID(int themeIndex)
		{
			return string.Format(k_NameFormat, themeIndex);
		}

		public void AddSticker(string name, Vector2 position)
		{
			StickerData sticker = new StickerData();
			sticker.m_name = name;
			sticker.m_position = position;
			m_stickerData.Add(sticker);
		}

		/// <summary>
		/// Linear search returning the first sticker with that name, or null when none matches.
		/// </summary>
		public StickerData GetSticker(string name)
		{
			foreach(StickerData sticker in m_stickerData)
			{
				if(sticker.m_name == name)
				{
					return sticker;
				}
			}

			return null;
		}

		/// <summary>
		/// Writes m_themeIndex under "ThemeIndex", not m_index. Colour is written as "#" plus
		/// RRGGBBAA hex.
		/// </summary>
		public object Serialize()
		{
			JsonDictionary json = 
				new JsonDictionary
				{
					{ k_keyImageName, m_imageName},
					{ k_keyIndex, m_themeIndex},
					{ k_keyUnlockValue, m_unlockValue},
					{ k_keyStickers, m_stickerData.SerializeListOfSerializables()},
					{ k_keyTitle, m_themeTitle},
					{ k_keyColour, "#" + ColorUtility.ToHtmlStringRGBA(m_themeButtonColour) },
				};

			return json;
		}

		public void Deserialize(object data)
		{
			Dictionary<string, object> json = data.AsDictionary();

			m_imageName = json.GetValue(k_keyImageName).AsString();
			if(json.ContainsKey(k_keyIndex))
			{
				m_themeIndex = json.GetValue(k_keyIndex).AsInt();
			}
            if (json.ContainsKey(k_keyUnlockValue))
            {
                m_unlockValue = json.GetValue(k_keyUnlockValue).AsInt();
            }
            if (json.ContainsKey(k_keyStickers))
			{
				m_stickerData = json.GetValue(k_keyStickers).AsListOfSerializables<StickerData>();
			}

			// Replace removes every occurrence of the prefix, so "Theme_hall" gives "hall".
			if (m_id != null)
			{
				m_themeName = m_id.Replace(k_Prefix, string.Empty);
			}

			if (json.ContainsKey(k_keyTitle))
			{
				m_themeTitle = json.GetValue(k_keyTitle).AsString();
			}
			if (json.ContainsKey(k_keyColour))
			{
				string colourHex = json.GetValue(k_keyColour).AsString();
				Color colour;
				// A colour string that fails to parse leaves the previous colour in place.
				if(ColorUtility.TryParseHtmlString(colourHex, out colour))
				{
					m_themeButtonColour = colour;
				}
			}
		}

		private const string k_keyImageName = "Name";
		private const string k_keyIndex = "ThemeIndex";
        private const string k_keyUnlockValue = "UnlockValue";
		private const string k_keyStickers = "Stickers";
		private const string k_keyTitle = "Title";
		private const string k_keyColour = "Colour";
	}
}
