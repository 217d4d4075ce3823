/*
 * Instantiates a purchasable's prefab, which has to sit at Prefabs/Purchasables/<id> and carry a
 * PurchasableView; the instance is named after the id.
 */
using CoreFramework;

namespace TelmeLor
{
  public sealed class PurchasableFactory : Factory
  {
    private const string k_purchasableFolder = "Prefabs/Purchasables/";

    public PurchasableView CreatePurchasable(PurchasableData data)
    {
      var purchasableObject = ResourceUtils.LoadAndInstantiateGameObject(k_purchasableFolder + data.m_id, data.m_id);
      return purchasableObject.GetComponent<PurchasableView>();
    }
  }
}
