/*
 * Saves a sticker's name and position as JSON. On load it works out the image path, theme, index
 * and puzzle level id from the name.
 */
using System;
using CoreFramework.Json;
using UnityEngine;

namespace TelmeLor
{
  public sealed class StickerData : ISerializable
  {
    private const string k_StickerPrefix = "Sticker_";
    public const string k_PuzzlePrefix = "LinkPix_";
    private const string k_imagePathFormat = "Images/Stickers/{0}";

    private const string k_keyName = "Name";
    private const string k_keyPosition = "Position";
    
    public string m_name { get; set; }
    public string m_imagePath { get; set; }
    public string m_themeName { get; set; }
    
    public Vector2 m_position { get; set; }

    public int m_index { get; private set; }
    public string m_levelId { get; private set; }

    
    public object Serialize()
    {
      var json = new JsonDictionary
      {
        { k_keyName, m_name },
        { k_keyPosition, m_position }
      };

      return json;
    }

    /// <summary>
    /// Only name and position are read, and the other fields are rebuilt from the name. For
    /// Sticker_Ocean_3, the theme is Ocean, the index is 3 and the level id is LinkPix_Ocean_3. The
    /// name needs an underscore after the prefix, or Substring gets -1 and throws. An index that is
    /// not a number leaves m_index unchanged.
    /// </summary>
    public void Deserialize(object data)
    {
      var json = JsonWrapper.AsDictionary(data);
      
      m_name = JsonWrapper.AsString(JsonWrapper.GetValue(json, k_keyName));
      m_position = JsonWrapper.AsVector2(JsonWrapper.GetValue(json, k_keyPosition));

      m_imagePath = string.Format(k_imagePathFormat, m_name);
      
      m_themeName = m_name.Replace(k_StickerPrefix, string.Empty);
      m_themeName = m_themeName.Substring(0, m_themeName.IndexOf("_"));
      
      string stickerIndex = m_name.Replace(k_StickerPrefix + m_themeName + "_", string.Empty);

      int index;
      if (Int32.TryParse(stickerIndex, out index))
        m_index = index;
      
      m_levelId = m_name.Replace(k_StickerPrefix, k_PuzzlePrefix);
    }
  }
}
