/*
 * Builds a sticker by instantiating the Prefabs/Sticker prefab and finding its StickerView among
 * the children. It wraps that view in a StickerController for this factory's director and
 * initialises it.
 */
using CoreFramework;
using UnityEngine;

namespace TelmeLor
{
  public sealed class StickerFactory : Factory
  {
    const string k_stickerPrefab = "Prefabs/Sticker";
    
    protected override void OnCompleteInitialisation()
    {

    }

    public StickerController CreateSticker(string imageName)
    {
      var stickerObject = ResourceUtils.LoadAndInstantiateGameObject(k_stickerPrefab);
      var stickerView = stickerObject.GetComponentInChildren<StickerView>();

      var stickerController = new StickerController(m_ownerDirector, stickerView);
      stickerController.Initialise(imageName);

      return stickerController;
    }
  }
}
