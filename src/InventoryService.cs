using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CoreFramework;
using CoreFramework.Json;

namespace FrameworkOverlay
{
  public sealed class InventoryService : Service
  {
    //User Data Save Keys
    private const string k_keyInventory = "Inventory";

    private ServerDataService m_serverDataService;
    private ConnectionService m_connectionService;

    private Dictionary<string, IRewardHandler> m_specialisedHandlers = new Dictionary<string, IRewardHandler>();

    private Dictionary<string, InventoryItem> m_items  = new Dictionary<string, InventoryItem>();

    private bool m_updateInventory;
    private bool m_inventoryLoaded;

    public Callback OnInventoryLoaded = new Callback();

    public InventoryService()
    {
    }

    public override void OnCompleteInitialisation()
    {
      m_serverDataService = GlobalDirector.Service<ServerDataService>();
      m_connectionService = GlobalDirector.Service<ConnectionService>();

      m_connectionService.CallWhenConnected(RetrieveInventory);
    }

    public override void ServiceUpdate()
    {
      if(m_updateInventory && m_inventoryLoaded)
      {
        m_updateInventory = false;
        UpdateInventoryData();
      }
    }

    /// <summary>
    /// Registers a reward handler that will be called back when the item is rewarded
    /// </summary>
    public void RegisterRewardHandler(string tag, IRewardHandler handler)
    {
      m_specialisedHandlers.AddOrUpdate(tag.ToLower(), handler);
    }

    /// <summary>
    /// Checks whether an item exists or not
    /// </summary>
    public bool HasItem(string itemID)
    {
      return m_items.ContainsKey(itemID);
    }

    /// <summary>
    /// Gets an item based on the ID
    /// </summary>
    public InventoryItem GetItem(string itemID)
    {
      InventoryItem item = null;

      if(HasItem(itemID))
      {
        item = m_items[itemID];
      }

      return item;
    }

    /// <summary>
    /// Gets a stackable item quantity
    /// </summary>
    public int GetItemQuantity(string itemID)
    {
      int quantity = 0;

      if(HasItem(itemID))
      {
        quantity = m_items[itemID].m_quantity;
      }

      return quantity;
    }

    /// <summary>
    /// Gets a list containing all items
    /// </summary>
    public List<InventoryItem> GetItems()
    {
      return m_items.Values.ToList();
    }

    public List<InventoryItem> GetItemsWithTag(string tag)
    {
      List<InventoryItem> itemsDesired = new List<InventoryItem>();

      foreach (var item in m_items)
      {
        if(item.Value.HasTag(tag))
        {
          itemsDesired.Add(item.Value);
        }
      }

      return itemsDesired;
    }

    public List<InventoryItem> GetItemsWithTags(IList<string> tags)
    {
      List<InventoryItem> itemsDesired = new List<InventoryItem>();

      foreach (var item in m_items)
      {
        if(item.Value.HasTags(tags))
        {
          itemsDesired.Add(item.Value);
        }
      }

      return itemsDesired;
    }

    public bool CanAfford(string itemID, int quantity)
    {
      int currentQuantity = GetItemQuantity(itemID);

      return currentQuantity >= quantity;
    }

    /// <summary>
    /// Puts a stackable items into the inventory.
    /// </summary>
    public void Deposit(string itemID, int depositAmount)
    {
      InventoryItem item = null;

      //If this item already exists in inventory, update the quantity
      if(HasItem(itemID))
      {
        item = GetItem(itemID);
      }
      else  //Doesnt exist therefore create a new item
      {
        item = new InventoryItem(itemID, 0);
        m_items.Add(item.m_id, item);
      }

      item.m_quantity += depositAmount;
      m_updateInventory = true;
    }

    /// <summary>
    /// Puts a stackable or non-stackable items into the inventory.
    /// </summary>
    public void Deposit(InventoryItem newItem)
    {
      //This is a new item
      if(!HasItem(newItem.m_id))
      {        
        m_items.Add(newItem.m_id, newItem);
      }
      else  //We have a stackable item
      {
        Deposit(newItem.m_id, newItem.m_quantity);
        InventoryItem item = GetItem(newItem.m_id);

        //just update the model if we dont have model data already
        if(item.m_modelData.Count == 0)
        {
          item.SetModelData(newItem.m_modelData);
        }
      }

      m_updateInventory = true;
    }

    public void Withdraw(string itemID, int quantity)
    {
      InventoryItem item = GetItem(itemID);

      if(item == null)
      {
        return;
      }

      int currentQuantity = item.m_quantity;
      int newQuantity = currentQuantity - quantity;

      if(newQuantity < 0)
      {
        newQuantity = 0;
      }

      item.m_quantity = newQuantity;
      m_updateInventory = true;
    }

    /// <summary>
    /// Rewards a player with an Item
    /// </summary>
    public void RewardItem(string tag, InventoryItem inventoryItem)
    {
      inventoryItem.AddTag(tag);

      string lowerTag = tag.ToLower();

      if(m_specialisedHandlers.ContainsKey(lowerTag))
      {
        m_specialisedHandlers[lowerTag].Reward(inventoryItem);
      }
      else
      {
        Deposit(inventoryItem);
      }
    }

    # region : DATA I/O

    /// <summary>
    /// Calls back when the server has told us about the UserID
    /// </summary>
    private void RetrieveInventory()
    {
      m_serverDataService.RetrievePlayerUserData(k_keyInventory,
      (Dictionary<string, object> dictionary) =>
      {
        foreach (var entry in dictionary)
        {
          InventoryItem item = new InventoryItem(entry.Key, 1);
          item.Deserialize(entry.Value);
          Deposit(item);
        }

        m_inventoryLoaded = true;
        OnInventoryLoaded.SafeInvoke();
      },
      null);
    }

    private void UpdateInventoryData()
    {
      JsonDictionary invDict = new JsonDictionary();

      foreach(var item in m_items)
      {
        invDict.Add(item.Key, item.Value.Serialize());
      }

      m_serverDataService.UpdateUserData(k_keyInventory, invDict, null);
    }

    # endregion
  }
}
