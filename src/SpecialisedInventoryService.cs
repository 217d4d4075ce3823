/*
 * Generic base for services that keep one typed model per item, mirrored in InventoryService as
 * items carrying the subclass's tag. On initialisation it registers as the reward handler for that
 * tag and, once the inventory has loaded, rebuilds models from each tagged item's stored model
 * data. AddNewItem creates a model and deposits a zero-quantity tagged item holding its serialized
 * data. AddItem makes sure that model exists and then deposits the requested quantity.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using CoreFramework;
using CoreFramework.Json;

namespace FrameworkOverlay
{
  public abstract class SpecialisedInventoryService<ModelType> : Service, IRewardHandler where ModelType : class, IMetaDataSerializable, new()
  {
    protected InventoryService m_inventoryService;

    protected abstract string GetInventoryTag();
    private string m_inventoryTag = string.Empty;

    protected Dictionary<string, ModelType> m_models = new Dictionary<string, ModelType>();

    protected SpecialisedInventoryService()
    {
    }

    public override void OnCompleteInitialisation()
    {
      // Lowercased because InventoryItem stores its tags lowercased, so tag lookups match.
      m_inventoryTag = GetInventoryTag().ToLower();

      m_inventoryService = GlobalDirector.Service<InventoryService>();
      m_inventoryService.RegisterRewardHandler(m_inventoryTag, this);
      // InitialiseData runs once the inventory has loaded.
      m_inventoryService.OnInventoryLoaded.CallWhenTriggered(InitialiseData);
    }

    public List<string> GetInventoryIDs()
    {
      List<string> itemIDs = new List<string>();

      foreach(var item in m_models)
      {
        itemIDs.Add(item.Key);
      }

      return itemIDs;
    }

    public List<ModelType> GetInventoryModels()
    {
      return m_models.Values.ToList();
    }

    public ModelType GetInventoryModel(string itemID)
    {
      // Returns null for an id that has no model.
      ModelType model = null;

      if(m_models.ContainsKey(itemID))
      {
        model = m_models[itemID];
      }

      return model;
    }

    public ModelType AddItem(string itemID, int quantity = 1)
    {
      ModelType model = GetInventoryModel(itemID);

      if(model == null)
      {
        model = AddNewItem(itemID);
      }

      // Example: AddItem("x", 3) with no model first deposits a quantity 0 item that is tagged and
      // carries the model data, then this untagged quantity 3 item.
      InventoryItem item = new InventoryItem(itemID, quantity);
      m_inventoryService.Deposit(item);

      return model;
    }

    public ModelType AddNewItem(string itemID)
    {
      ModelType model = GetInventoryModel(itemID);

      if(model == null)
      {
        model = new ModelType();
        model.m_id = itemID;
        m_models.Add(itemID, model);

        // Quantity 0, so this deposit carries only the tag and model data; AddItem supplies the
        // count.
        InventoryItem item = new InventoryItem(itemID, 0);

        //Set the custom metadata
        item.SetModelData(JsonWrapper.AsDictionary(model.Serialize()));
        
        //Add the inventory savetag
        item.AddTag(m_inventoryTag);

        m_inventoryService.Deposit(item);
      }

      return model;
    }

    public int GetItemQuantity(string itemID)
    {
      return m_inventoryService.GetItemQuantity(itemID);
    }

    # region : IRewardHandler

    /// <summary>
    /// Rewards a player with an specialised item
    /// </summary>
    public void Reward(InventoryItem newItem)
    {
      // Rewards for this tag arrive here and go through AddItem with the rewarded quantity.
      AddItem(newItem.m_id, newItem.m_quantity);
    }

    # endregion

    # region : DATA I/O

    private void InitialiseData()
    {
      List<InventoryItem> overlayItems = m_inventoryService.GetItemsWithTag(m_inventoryTag);

      foreach(InventoryItem overlayItem in overlayItems)
      {
        // A fresh model is built for each tagged item and filled from its stored model data.
        ModelType model = new ModelType();
        model.m_id = overlayItem.m_id;
        model.Deserialize(overlayItem.m_modelData);

        m_models.AddOrUpdate(overlayItem.m_id, model);
      }
    }

    # endregion
  }
}
