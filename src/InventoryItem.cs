/*
 * Holds one inventory entry, made of an id, a quantity, lowercase tags and a free-form model data
 * dictionary, and converts these to and from a JSON dictionary for storage. Serialize always
 * writes the quantity, and writes tags and data only when they are non-empty. The id is not part
 * of the saved object, and Deserialize keeps the current value for any key that is absent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CoreFramework.Json;

namespace FrameworkOverlay
{
  [Serializable]
  public class InventoryItem : ISerializable
  {
    //ISerializable
    private const string k_keyData          = "Data";
    private const string k_keyTags          = "Tags";
    private const string k_keyQuantity      = "Quantity";
    
    [SerializeField]
    public string m_id = string.Empty;
    [SerializeField]
    public int m_quantity = 1;

    /// <summary>
    /// Raised only by SetModelData; Deserialize replaces the data without raising it.
    /// </summary>
    public event Action<InventoryItem> OnDataUpdated;

    public List<string> m_tags { get; private set; }
    public Dictionary<string, object> m_modelData { get; private set; }

    /// <summary>
    /// Default constructor that creates an empty item.
    /// </summary>
    public InventoryItem()
    {
      m_modelData = new Dictionary<string, object>();
      m_tags      = new List<string>();
    }

    public InventoryItem(string itemID, int quantity = 1, List<string> tags = null) : this()
    {
      m_id         = itemID;
      m_quantity   = quantity;
      
      if (tags != null)
      {
        AddTags(tags);
      }
    }

    public void SetModelData(Dictionary<string, object> data)
    {
      // The given dictionary is stored by reference, so later changes the caller makes to it show
      // up in this item.
      m_modelData = data;

      if(OnDataUpdated != null)
      {
        OnDataUpdated(this);
      }
    }

    public void AddTag(string tag)
    {
      // Tags are stored lowercased and without duplicates, so "Gem" and "gem" become the single
      // tag "gem".
      string lowerTag = tag.ToLower();
      
      if(!m_tags.Contains(lowerTag))
      {
        m_tags.Add(lowerTag);
      }
    }

    public void AddTags(List<string> tags)
    {
      foreach(string tag in tags)
      {
        AddTag(tag);
      }
    }

    public bool HasTag(string tag)
    {
      // Lowercases the query to match the stored tags.
      return m_tags.Contains(tag.ToLower());
    }

    public bool HasTags(IList<string> tags)
    {
      // An empty list yields true, and the loop stops at the first missing tag.
      bool result = true;

      foreach(string tag in tags)
      {
        if(!HasTag(tag))
        {
          result = false;
          break;
        }
      }

      return result;
    }

    # region : Save & Load

    /// <summary>
    /// ISerializable - convert live state to a saved object
    /// </summary>
    public virtual object Serialize()
    {
      JsonDictionary dict = new JsonDictionary();
      dict[k_keyQuantity] = m_quantity;

      //Save the tags if we have them
      if(m_tags.Count > 0)
      {
        dict[k_keyTags] = JsonWrapper.SerializeListOfTypes<string>(m_tags);
      }
    
      //Save the model data if we have it
      if(m_modelData.Count > 0)
      {
        dict[k_keyData] = JsonWrapper.Serialize(m_modelData);
      }

      return dict;
    }

    /// <summary>
    /// ISerializable - load item data from playfab storage
    /// </summary>
    public virtual void Deserialize(object data)
    {
      var dict = JsonWrapper.AsDictionary(data);

      //Load the quantity
      if(dict.ContainsKey(k_keyQuantity))
      {
        m_quantity = JsonWrapper.AsInt(JsonWrapper.GetValue(dict, k_keyQuantity));
      }

      //Load the tags
      if(dict.ContainsKey(k_keyTags))
      {
        // Loaded tags replace the list as stored, without going through AddTag's lowercasing or
        // duplicate check.
        m_tags = JsonWrapper.AsList<string>(JsonWrapper.GetValue(dict, k_keyTags));
      }

      //Load the model data
      if(dict.ContainsKey(k_keyData))
      {
        m_modelData = JsonWrapper.AsDictionary(JsonWrapper.GetValue(dict, k_keyData));
      }
    }

    # endregion
  }
}
