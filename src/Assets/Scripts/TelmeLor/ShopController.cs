/*
 * Runs the shop scene. On start it builds a view for each powerup purchasable, asks the IAP
 * service to add store products once that service is ready, and waits for the tutorial's shop step
 * before going idle. A small state machine moves from Initialising to Idling on its single Idle
 * action. Only while idling are the view's powerup and IAP selections handled and the back button
 * registered. Powerups are paid in credits through the transaction service after a yes/no popup,
 * while IAPs go through the store and report their outcome in a popup.
 */
using System.Collections.Generic;
using System.Linq;
using CoreFramework;
using FrameworkOverlay;

namespace TelmeLor
{
  public sealed class ShopController : SceneController
  {
    /// <summary>
    /// Idle is the only action, and it is valid only from Initialising, so the controller goes idle
    /// at most once per run.
    /// </summary>
    private sealed class ShopControllerFSM : FSMData
    {
      public enum Action
      {
        Idle
      }

      public enum State
      {
        Initialising, Idling
      }

      public ShopControllerFSM()
      {
        AddTransitionInfo(Action.Idle, State.Initialising, State.Idling);
      }
    }
    
    private const string k_iapViewFolder = "Prefabs/IAPs/";
    private const string k_defaultIAPView = "IAPView";

    private FSM<ShopControllerFSM> m_fsm;
    
    private ShopView m_shopView;
  
    private PopupService m_popupService;
    private TutorialService m_tutorialService;
    private IAPService m_iapService;
    private TransactionService m_transactionService;
    private LocalisationService m_localisationService;
    private AttributionService m_attributionService;
    private MetricsService m_metricsService;
    
    private PurchasableDataLoader m_purchasableLoader;
    private GameProgressService m_gameProgressService;
    private PurchasableFactory m_purchasableFactory;
    
    /// <summary>
    /// These maps turn each created view back into the data it was built from, so view events can
    /// become purchases. A view missing from them makes the indexer lookups in the tap handlers
    /// throw.
    /// </summary>
    private Dictionary<PurchasableView, PurchasableData> m_purchasables = new Dictionary<PurchasableView, PurchasableData>();
    private Dictionary<IAPView, IAPProductData> m_iaps = new Dictionary<IAPView, IAPProductData>();

    /// <summary>
    /// Set by StartOnPowerups and cleared the first time the idle state starts, so the jump to
    /// powerups happens once.
    /// </summary>
    private bool m_snapToPowerups;
    
    /// <summary>
    /// Services are fetched here, but nothing runs until Start or StartOnPowerups begins the state
    /// machine.
    /// </summary>
    public ShopController(LocalDirector localDirector, ShopView view) : base(localDirector, view)
    {
      m_shopView = view;
      
      m_purchasableLoader = GlobalDirector.Service<MetadataService>().GetLoader<PurchasableData>() as PurchasableDataLoader;
      m_purchasableFactory = localDirector.GetFactory<PurchasableFactory>();
      
      m_audioService.PlayMusic(AudioIdentifiers.k_musicMainMenu, true);

      m_gameProgressService = GlobalDirector.Service<GameProgressService>();
      m_iapService = GlobalDirector.Service<IAPService>();
      m_tutorialService = GlobalDirector.Service<TutorialService>();
      m_popupService = GlobalDirector.Service<PopupService>();
      m_transactionService = GlobalDirector.Service<TransactionService>();
      m_localisationService = GlobalDirector.Service<LocalisationService>();
      m_attributionService = GlobalDirector.Service<AttributionService>();
      m_metricsService = GlobalDirector.Service<MetricsService>();

      m_fsm = new FSM<ShopControllerFSM>();
      m_fsm.AddStateBinding(ShopControllerFSM.State.Initialising, StartInitialisingState);
      m_fsm.AddStateBinding(ShopControllerFSM.State.Idling, StartIdlingState, null, EndIdlingState);
    }

    public override void Update()
    {
      m_fsm.Update();
    }

    public void Start()
    {
      m_fsm.Start(ShopControllerFSM.State.Initialising);
    }

    /// <summary>
    /// The flag must be set before Start because the jump itself happens later, when the idle state
    /// begins.
    /// </summary>
    public void StartOnPowerups()
    {
      m_snapToPowerups = true;
      Start();
    }

    private void StartInitialisingState()
    {
      var purchasables = m_purchasableLoader.GetItemsWithType(PurchasableIdentifiers.k_powerups);
      
      for (int i = 0; i < purchasables.Count; ++i)
      {
        var purchasableData = purchasables[i];

        var purchasableView = m_purchasableFactory.CreatePurchasable(purchasableData);
        m_purchasables.Add(purchasableView, purchasableData);
        
        m_shopView.AddPowerup(purchasableView);
      }

      // IAP views are built in a callback, so they can be added after the powerups, whenever the
      // IAP service is ready.
      m_iapService.CallWhenInitialised(InitialiseIAPs);

      // The move to Idling waits for the tutorial's shop step to finish. Until then, taps raised
      // by the view reach no handler here.
      m_tutorialService.ShowShopOpened(() => m_fsm.ExecuteAction(ShopControllerFSM.Action.Idle));
    }

    private void InitialiseIAPs()
    {
      var products = m_iapService.GetProducts();
      foreach (var product in products)
      {
        // A prefab named after the product id under Prefabs/IAPs/ is tried first. When none loads,
        // the shared IAPView prefab is instantiated instead, still named after the product.
        var iapObject = ResourceUtils.LoadAndInstantiateGameObject(k_iapViewFolder + product.m_id, product.m_id);
        if (iapObject == null)
        {
          iapObject = ResourceUtils.LoadAndInstantiateGameObject(k_iapViewFolder + k_defaultIAPView, product.m_id);  
        }

        var iapView = iapObject.GetComponent<IAPView>();
        iapView.m_name.SafeText(product.m_localisedTitle);
        iapView.m_description.SafeText(product.m_localisedDescription);
        iapView.m_cost.SafeText(product.m_localisedPriceString);
        
        m_iaps.Add(iapView, product);
        m_shopView.AddIAP(iapView);
      }
    }

    private void StartIdlingState()
    {
      RegisterBackButton(); 
      
      m_shopView.OnPowerupSelected += OnPowerupSelected;
      m_shopView.OnIAPSelected += OnIAPTapped;

      if (m_snapToPowerups)
      {
        m_snapToPowerups = false;
        // Goes through the view's own handler, which asks the ScrollSnap to snap to the Powerups
        // block.
        m_shopView.OnPowerupsTapped();
      }
    }

    /// <summary>
    /// The store reports its result in a callback. Success, an invalid receipt and any other status
    /// each set their own localised header and body keys in the queued popup.
    /// </summary>
    private void OnIAPTapped(IAPView iapView)
    {
      m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);

      var productID = m_iaps[iapView];
      m_iapService.BuyProductID(productID.m_id, (PurchaseStatus status)=>
      {
        var popupView = m_popupService.QueuePopup(PopupIdentifiers.k_popupGameQuestion, true);
        
        if (status == PurchaseStatus.Success)
        {
          popupView.SetLocalisedHeaderText("IAPSuccessHeader");
          popupView.SetLocalisedBodyText("IAPSuccessBody");
        }
        else if (status == PurchaseStatus.InvalidReceipt)
        {
          popupView.SetLocalisedHeaderText("IAPFailedHeader");
          popupView.SetLocalisedBodyText("IAPFailedBody");
        }
        else
        {
          popupView.SetLocalisedHeaderText("IAPFailedHeader");
          popupView.SetLocalisedBodyText("IAPFailedNoCharge");
        }
      });
    }
    
    private void OnPowerupSelected(PurchasableView purchasableView)
    {
      m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);
      
      // Throws if the view was not created by this controller, because the dictionary indexer is
      // used.
      var data = m_purchasables[purchasableView];
      
      HandleTransaction(data.m_costs, data.m_rewards, data.m_type, success =>
      {
        if (!success)
        {
          return;
        }

        // Only the first reward currency is logged, and First throws when there are none, so a
        // powerup's rewards need at least one currency here.
        var r = data.m_rewards.m_currencies.First();
        m_metricsService.LogSourceEvent(r.Key, r.Value, MetricsIdentifiers.k_typePurchase, data.m_type);
      });
    }

    /// <summary>
    /// Removes exactly what StartIdlingState attached, so re-entering the state does not subscribe
    /// the handlers twice.
    /// </summary>
    private void EndIdlingState()
    {
      UnregisterBackButton();
      
      m_shopView.OnIAPSelected -= OnIAPTapped;
      m_shopView.OnPowerupSelected -= OnPowerupSelected;
    }

    /// <summary>
    /// The popup is cast to PopupYesNoView because that type reports the player's choice through
    /// OnPopupDecided. The cost is first formatted with CreditDisplay, and then put into the body
    /// together with the item name.
    /// </summary>
    private void ShowConfirmPopup(string itemName, int cost, System.Action callbackConfirmed, System.Action callbackCancelled = null)
    {
      var popupYesNo = m_popupService.QueuePopup(PopupIdentifiers.k_popupGameQuestion, true) as PopupYesNoView;
      popupYesNo.SetHeaderText(m_localisationService.GetGameText("ConfirmPurchaseHeader"));

      var currency = string.Format(m_localisationService.GetGameText("CreditDisplay"), cost);
      var bodyText = string.Format(m_localisationService.GetGameText("ConfirmPurchaseBody"), itemName, currency);
      
      popupYesNo.SetBodyText(bodyText);
      popupYesNo.OnPopupDecided += (bool confirmed) =>
      {
        if (confirmed)
        {
          callbackConfirmed.SafeInvoke();
        }
        else
        {
          callbackCancelled.SafeInvoke();
        }
      };
    }
    
    /// <summary>
    /// The displayed cost is only the credits amount, while CanAfford and Spend use the whole costs
    /// container. Spending, rewarding and logging happen only after the player confirms. Cancelling
    /// and not being able to afford both report false to the callback.
    /// </summary>
    private void HandleTransaction(CostsContainer costs, RewardsContainer rewards, string purchaseTypeID, System.Action<bool> callback = null)
    {
      var cost = costs.GetCostAmount("credits");
      
      if (m_transactionService.CanAfford(costs))
      {
        ShowConfirmPopup(m_localisationService.GetGameText(purchaseTypeID), cost, () =>
        {
          m_transactionService.Spend(costs);
          m_transactionService.Reward(rewards);
          var customEventName = string.Format(MetricsIdentifiers.k_shopBoughtFormat, purchaseTypeID);
          m_attributionService.LogCustomEvent(customEventName);
          m_metricsService.LogSinkCreditsEvent(cost, MetricsIdentifiers.k_typePurchase, purchaseTypeID);
          callback.SafeInvoke(true);
        },
        () =>
        {
          callback.SafeInvoke(false);
        });
      }
      else
      {
        // This popup offers no choice to wait for, so the callback hears false straight away.
        var popupView = m_popupService.QueuePopup(PopupIdentifiers.k_popupGameQuestion, true);
        popupView.SetHeaderText(m_localisationService.GetGameText("CannotAffordHeader"));

        popupView.SetBodyText(m_localisationService.GetGameText("CannotAffordBodyFormat"), cost);
        
        callback.SafeInvoke(false);
      }
    }
  }
}
