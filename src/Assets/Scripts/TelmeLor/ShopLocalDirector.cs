/*
 * Starts the shop scene. It registers the purchasable factory and creates a ShopController, using
 * an exit scene and a powerup jump that other code can set in the two static fields before the
 * scene loads.
 */
using CoreFramework;
using FrameworkOverlay;
using UnityEngine;

namespace TelmeLor
{
  public sealed class ShopLocalDirector : LocalDirector
  {
    public static string s_exitSceneID = SceneIdentifiers.k_mainMenu;
    public static bool s_snapToPowerups = false;

#pragma warning disable 649
    [SerializeField] private ShopView m_shopView;
#pragma warning restore 649
    
    protected override void OnRegisteringLocalServices()
    {
      m_factorySupplier.RegisterFactory<PurchasableFactory>();
    }

    protected override void StartInitialisedState()
    {
      var shopController = new ShopController(this, m_shopView);
      shopController.SetExitScene(s_exitSceneID);
      // Both statics are reset after use, so a later visit with no fresh settings exits to the
      // main menu and does not snap.
      s_exitSceneID = SceneIdentifiers.k_mainMenu;

      if (s_snapToPowerups)
      {
        shopController.StartOnPowerups();
        s_snapToPowerups = false;
      }
      else
      {
        shopController.Start();
      }
    }
  }
}
