/*
 * Holds a sticker's saved position and priority under an id, written and read as a JSON
 * dictionary.
 */
using CoreFramework.Json;
using UnityEngine;

namespace TelmeLor
{
  public class StickerUserData : ISerializable
  {
    const string k_filePathFormat = "theme_scratch_{0}.json";

    private const string k_keyPosition = "Position";
    private const string k_keyPriority = "Priority";

    public string m_id { get; private set; }
    public Vector2 m_position { get; set; }
    public int m_priority { get; set; }
    
    public StickerUserData(string id)
    {
      m_id = id;
    }

    public virtual object Serialize()
    {
      var json = new JsonDictionary
      {
        { k_keyPosition, JsonWrapper.Serialize(m_position) },
        { k_keyPriority, JsonWrapper.Serialize(m_priority) }
      };

      return json;
    }

    /// <summary>
    /// Each key is optional. A missing key leaves the current value, so a new object keeps its zero
    /// position or zero priority.
    /// </summary>
    public virtual void Deserialize(object data)
    {
      var dictionary = JsonWrapper.AsDictionary(data);
      
      if (dictionary.ContainsKey(k_keyPosition))
      {
        m_position = JsonWrapper.AsVector2(dictionary[k_keyPosition]);
      }
      
      if (dictionary.ContainsKey(k_keyPriority))
      {
        m_priority = JsonWrapper.AsInt(dictionary[k_keyPriority]);
      }
    }
  }
}
