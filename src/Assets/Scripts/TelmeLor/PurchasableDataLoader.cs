/*
 * Loads every purchasable under Metadata/Purchasables when the loader initialises, and filters
 * them by type on request.
 */
using System.Collections.Generic;
using CoreFramework;

namespace TelmeLor
{
  public sealed class PurchasableDataLoader : MetadataLoader<PurchasableData>
  {
    private const string k_metadataFolder = "Metadata/Purchasables/";

    protected override void Init()
    {
      m_dataPath = k_metadataFolder;
      m_loaderBehaviour = LoaderBehaviour.LoadAllAtInit;
    }

    public List<PurchasableData> GetItemsWithType(string type)
    {
      // FindAll returns a new list, empty when no item's type is an exact, case-sensitive match.
      return GetAllItems().FindAll(item => item.m_type == type);
    }
  }
}
