/*
 * Connects Unity IAP to a PlayFab backend. The default product catalog configures the purchasing
 * module. Once the store reports in, products that are enabled and purchasable are cached as
 * IAPProductData and priced from the server store when the device is online. A purchase starts in
 * BuyProductID, whose callback is kept in PurchaseDelegate. ProcessPurchase unpacks the receipt
 * with ReceiptData, sends it for server validation and leaves the transaction pending.
 * OnPurchaseComplete then grants rewards through TransactionService, confirms the pending purchase
 * and reports the status to the stored callback, while listeners queued with CallWhenInitialised
 * run once server pricing has succeeded or failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using CoreFramework;
using PlayFab;
using PlayFab.ClientModels;

#pragma warning disable 618

namespace FrameworkOverlay
{
  public sealed class IAPService : Service, IStoreListener
  {
    /// <summary>
    /// Keyed by product definition id and filled only with products that are enabled and available
    /// to purchase; the pricing, purchase and validation steps below all look products up here.
    /// </summary>
    private Dictionary<string, IAPProductData> m_productCatalog = new Dictionary<string, IAPProductData>();
    
    /// <summary>
    /// Holds only the callback from the latest BuyProductID call, and every purchase outcome is
    /// sent to it, including failures reported by the store.
    /// </summary>
    private Action<PurchaseStatus> PurchaseDelegate;
    private IStoreController m_storeController;
    private IExtensionProvider m_extensions;

    private ConnectionService m_connectionService;
    private TransactionService m_transactionService;

    public event Action OnPurchaseMade;
    /// <summary>
    /// Fired once server pricing finishes, whether it succeeded or not; m_initialised records that
    /// it has fired so that later callers are invoked directly.
    /// </summary>
    private event Action OnInitialised;
    private bool m_initialised;

    public IAPService()
    {
    
    }

    public override void OnCompleteInitialisation()
    {     
      m_connectionService = GlobalDirector.Service<ConnectionService>();
      m_transactionService = GlobalDirector.Service<TransactionService>();

      ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
      ProductCatalog catalog = ProductCatalog.LoadDefaultCatalog();

      // Each valid catalog item becomes a product definition; specificIDs stays null when the item
      // lists no store-specific IDs, so AddProduct gets null rather than an empty set.
      foreach(ProductCatalogItem item in catalog.allValidProducts)
      {
        IDs specificIDs = null;

        if(item.allStoreIDs.Count > 0)
        {
            specificIDs = new IDs();

            foreach(var storeID in item.allStoreIDs)
            {
                specificIDs.Add(storeID.id, storeID.store);
            }
        }

        var payouts = new List<PayoutDefinition>();
        foreach(ProductCatalogPayout payout in item.Payouts)
        {
          // Payouts are copied field by field into the purchasing module's PayoutDefinition type.
          payouts.Add(new PayoutDefinition(payout.typeString, payout.subtype, payout.quantity, payout.data));
        }
          builder.AddProduct(item.id, item.type, specificIDs, payouts.ToArray());
      }

      // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
      // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
      UnityPurchasing.Initialize(this, builder);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
      // Store references to the purchasing system and its extensions.
      m_storeController = controller;
      m_extensions = extensions;

      // Dictionary.Add throws on a repeated id, so this fill assumes the cache is still empty when
      // the store reports initialisation.
      foreach(Product product in m_storeController.products.all)
      {
        if(product.definition.enabled && product.availableToPurchase)
        {
          m_productCatalog.Add(product.definition.id, new IAPProductData(product));
        }
      }

      // Server pricing waits until ConnectionService reports the device online, and
      // CallWhenInitialised callers run only after that step.
      m_connectionService.CallWhenOnline(OnInitialiseCosts);
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
      // Failure is only logged: the controller stays null, so IsInitialised stays false,
      // BuyProductID answers NotInitialised, and queued CallWhenInitialised callbacks are not run
      // from here.
      Debug.LogErrorFormat("OnInitializeFailed InitializationFailureReason: {0}", error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs eventArg)
    {
      // A purchase is handled only if its id is in the cached catalog and the store supplied a
      // non-empty receipt.
      if((m_productCatalog.ContainsKey(eventArg.purchasedProduct.definition.id)) && (!String.IsNullOrEmpty(eventArg.purchasedProduct.receipt)))
      {
        Debug.LogFormat("ProcessPurchase: PASS. Product: '{0}'", eventArg.purchasedProduct.definition.id);
        
          // The receipt's JSON wrapper is parsed here, and GetReceipt and GetSignature then read
          // the Google Play payload inside it.
          ReceiptData receiptData = new ReceiptData(eventArg.purchasedProduct.receipt);
          string receipt = receiptData.GetReceipt();
          if(!string.IsNullOrEmpty(receipt))
          {
            string product = eventArg.purchasedProduct.definition.id;
            string signature = receiptData.GetSignature();
            // Validation runs asynchronously; OnPurchaseComplete receives the result and confirms
            // the purchase only on success.
            ProcessGoogleReceipt(product, receipt, signature, OnPurchaseComplete);
          }
          else      
          {
            // An empty inner receipt is reported as InvalidReceipt but still returns Pending
            // below, so the store keeps the transaction open.
            PurchaseDelegate.SafeInvoke(PurchaseStatus.InvalidReceipt);
            
          }

          // Left open with the store until the server has validated the receipt: OnPurchaseComplete confirms it
          return PurchaseProcessingResult.Pending;
      }
      else
      {
        Debug.LogErrorFormat("ProcessPurchase: FAIL. Unrecognized product: '{0}'", eventArg.purchasedProduct.definition.id);
      
        // Unrecognised products and empty receipts are reported as Unknown and returned as
        // Complete, so the store closes them without any reward being granted.
        PurchaseDelegate.SafeInvoke(PurchaseStatus.Unknown);
      }

      return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product , PurchaseFailureReason reason)
    {
      Debug.LogErrorFormat("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, reason);

      // For a duplicate or already-pending transaction the pending purchase is confirmed so the
      // store can close it; the caller sees Failed in both branches.
      if((reason == PurchaseFailureReason.DuplicateTransaction) || (reason == PurchaseFailureReason.ExistingPurchasePending))
      {
        m_storeController.ConfirmPendingPurchase(product);
        PurchaseDelegate.SafeInvoke(PurchaseStatus.Failed);
      }
      else
      {
        PurchaseDelegate.SafeInvoke(PurchaseStatus.Failed);
      }
    }

    /// <summary>
    /// Whether the store controller and extensions are available.
    /// </summary>
    public bool IsInitialised()
    {     
      // True as soon as the store has initialised, which is before server pricing has loaded;
      // m_initialised tracks that later stage.
      return ((m_storeController != null) && (m_extensions != null));
    }

    /// <summary>
    /// Used to register when the server catalog has been loaded, or could not be
    /// </summary>
    public void CallWhenInitialised(Action callback)
    {
      // A caller that arrives after initialisation is invoked at once; otherwise the callback
      // waits on OnInitialised, and CancelCallback can remove it before it fires.
      if(m_initialised == true)
      {
        callback.SafeInvoke();
      }
      else
      {
        OnInitialised += callback;
      }
    }

    /// <summary>
    /// Cancels the delegate for registered classes
    /// </summary>
    public void CancelCallback(Action callback)
    {
      OnInitialised -= callback;
    }

    public List<IAPProductData> GetProducts()
    {
      // Returns a new list on each call, so callers can change it without touching the cache.
      return m_productCatalog.Values.ToList();   
    }

    public void BuyProductID(string productID, Action<PurchaseStatus> callback)
    {
      // Overwrites any earlier callback, so a purchase still in progress reports to the newest
      // caller.
      PurchaseDelegate = callback;

      if(IsInitialised())
      {               
        Product product = m_storeController.products.WithID(productID);

        if((product != null) && (product.availableToPurchase == true))
        {
          Debug.LogFormat("Purchasing product asychronously: '{0}'", product.definition.id);

          // Buy the product, kicking off the asynchronous purchase process
          m_storeController.InitiatePurchase(product);
        }
        else
        {     
          Debug.LogErrorFormat("BuyProductID '{0}': FAIL. Not purchasing product, either is not found or is not available for purchase", productID);

          // ...notify the user with feedback...
          PurchaseDelegate.SafeInvoke(PurchaseStatus.Unknown);
        }
      }
      else
      {
        // ...notify the user with feedback...
        Debug.LogWarning("BuyProductID FAIL. Not initialized.");

        PurchaseDelegate.SafeInvoke(PurchaseStatus.NotInitialised);
      }
    }

    /// <summary>
    /// Resets the item cache
    /// </summary>
    public void ResetCatalog()
    {
      // Requires OnInitialized to have stored the controller. Entries are rebuilt as new
      // IAPProductData objects and SetRealCost is not called here, so server costs applied by
      // OnInitialiseCosts are not reapplied.
      m_productCatalog = new Dictionary<string, IAPProductData>(); 

      foreach(Product product in m_storeController.products.all)
      {
        if(product.definition.enabled && product.availableToPurchase)
        {
          m_productCatalog.Add(product.definition.id, new IAPProductData(product));
        }
      }
    }

    /// <summary>
    /// Gets the current costs of the packs from the server.
    /// Costs are defined in the catalog on the server... hence this is the one we want.
    /// </summary>
    private void OnInitialiseCosts()
    {
      GameSettings settings = GameSettings.Instance();
      // Asks PlayFab for the store named by GameSettings within the configured catalog version.
      GetStoreItemsRequest request = new GetStoreItemsRequest { CatalogVersion = settings.CatalogVersion, StoreId = settings.GetIAPStoreID() };

      PlayFabClientAPI.GetStoreItems(request,
      (GetStoreItemsResult result) =>
      {
        if(result != null)
        {
          foreach(StoreItem item in result.Store)
          {
            // Server items that are missing from the local cache are skipped, and each matched
            // item must carry an "RM" price or the dictionary indexer throws.
            if(m_productCatalog.ContainsKey(item.ItemId))
            {
              m_productCatalog[item.ItemId].SetRealCost(item.VirtualCurrencyPrices["RM"]);
            }
          }
        }

        // Listeners are invoked before m_initialised is set, and the error branch does the same,
        // so listeners run even when prices could not be loaded.
        OnInitialised.SafeInvoke();
        m_initialised = true;
      },
      (PlayFabError error) =>
      {
        Debug.LogError("Error requesting IAP catalog: " + error.ErrorMessage);

        OnInitialised.SafeInvoke();
        m_initialised = true;
      });
    }

    # region : Verify Purchases

    /// <summary>
    /// Callback that submits the iOS receipt to the server for verification
    /// </summary>
    private void ProcessIOSReceipt(string itemId, string receiptData, Action<PurchaseStatus, IAPProductData> callback)
    {
      // initialisedProduct stays null for an unknown id, and the callback then receives Unknown
      // together with that null.
      IAPProductData initialisedProduct = null;

      if(m_productCatalog.ContainsKey(itemId))
      {
        initialisedProduct = m_productCatalog[itemId];

        // The cached cost is cast to int for the iOS request, while the Google request below takes
        // it unchanged.
        int price = (int)initialisedProduct.m_realMoneyCost;

        PlayFabClientAPI.ValidateIOSReceipt(
        new ValidateIOSReceiptRequest()
        {
          CurrencyCode = "RM",
          PurchasePrice = price,
          ReceiptData = receiptData
        },
        (ValidateIOSReceiptResult res) =>
        {                
          Debug.Log("ValidateIOSReceiptCallback Success");
          callback.SafeInvoke(PurchaseStatus.Success, initialisedProduct);
        },
        (PlayFabError error) =>
        { 
          Debug.LogError("ValidateIOSReceiptCallback Error - " + error.ToString()); 
          // Any PlayFab error is reported as InvalidReceipt.
          callback.SafeInvoke(PurchaseStatus.InvalidReceipt, initialisedProduct);
        });
      }
      else
      {
        callback.SafeInvoke(PurchaseStatus.Unknown, initialisedProduct);
      }
    }

    /// <summary>
    /// Callback that submits the Google receipt to the server for verification
    /// </summary>
    private void ProcessGoogleReceipt(string itemId, string receiptJson, string signature, Action<PurchaseStatus, IAPProductData> callback)
    {
      // Follows the same structure as the iOS path but also sends the payload signature; an id
      // missing from the cache yields Unknown with a null product.
      IAPProductData initialisedProduct = null;

      if(m_productCatalog.ContainsKey(itemId))
      {
        initialisedProduct = m_productCatalog[itemId];

        uint price = initialisedProduct.m_realMoneyCost;
    Debug.LogError("IAPS - itemId = " + itemId);
    Debug.LogError("IAPS - price = " + price);
        PlayFabClientAPI.ValidateGooglePlayPurchase(
        new ValidateGooglePlayPurchaseRequest()
        {
          CurrencyCode = "RM",
          PurchasePrice = price,
          ReceiptJson = receiptJson,
          Signature = signature
        },
        (ValidateGooglePlayPurchaseResult res) =>
        {                
          Debug.Log("ValidateGooglePlayPurchase Success");
          callback.SafeInvoke(PurchaseStatus.Success, initialisedProduct);
        },
        (PlayFabError error) =>
        { 
          Debug.LogError("ValidateGooglePlayPurchase Error - " + error.ToString()); 
          // Any error from PlayFab is reported as InvalidReceipt, and the store purchase stays
          // pending because OnPurchaseComplete confirms only on success.
          callback.SafeInvoke(PurchaseStatus.InvalidReceipt, initialisedProduct);
        });
      }
      else
      {
        callback.SafeInvoke(PurchaseStatus.Unknown, initialisedProduct);
      }
    }

    private void OnPurchaseComplete(PurchaseStatus status, IAPProductData product)
    {
      // Only a validated purchase grants rewards and is confirmed; any other status leaves the
      // store transaction pending.
      if(status == PurchaseStatus.Success)
      {
        if(m_transactionService != null)
        {
          // Rewards are skipped without error if TransactionService was not found, yet the
          // purchase is still confirmed.
          m_transactionService.Reward(product.m_rewards);
        }

        // Confirming closes the transaction that ProcessPurchase left Pending; the product is
        // looked up again by its cached id.
        m_storeController.ConfirmPendingPurchase(m_storeController.products.WithID(product.m_id));

        OnPurchaseMade.SafeInvoke();
      }

      // The stored caller hears every status, and for a success it is told only after the rewards
      // and OnPurchaseMade.
      PurchaseDelegate.SafeInvoke(status);
    }

    # endregion
  }
}
