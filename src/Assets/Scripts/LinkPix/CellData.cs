/*
 * Holds per-cell puzzle data read from JSON: the link count, palette index and path id. The colour
 * is set separately through SetColour. Serialize returns null, so nothing is written back.
 */
using System.Collections.Generic;
using UnityEngine;
using CoreFramework.Json;
using CoreFramework;

namespace LinkPix
{
    public sealed class CellData : CoreFramework.Json.ISerializable
	{
		const string k_keyNumber = "number";
		const string k_keyPaletteIndex = "palIndex";
		const string k_keyPathId = "pid";

		public Color m_colour { get; set; }
		public int m_numLinks { get; set; }
		public int m_pathId { get; set; }
		public int m_paletteIndex { get; set; }

        public CellData()
        {
            
        }

        // --- External Methods ---

        public void SetColour(Color colour)
        {
            m_colour = colour;
        }

		public object Serialize()
		{
			return null;
		}

		public void Deserialize(object data)
		{
			Dictionary<string, object> dict = JsonWrapper.AsDictionary(data, true);
			// The link count is stored under the JSON key "number".
			m_numLinks = JsonWrapper.AsInt(JsonWrapper.GetValue(dict, k_keyNumber));
			m_paletteIndex = JsonWrapper.AsInt(JsonWrapper.GetValue(dict, k_keyPaletteIndex));
			m_pathId = JsonWrapper.AsInt(JsonWrapper.GetValue(dict, k_keyPathId));
		}
	}
}
