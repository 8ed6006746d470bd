/*
 * Runs in-app purchases through Unity IAP as a singleton that survives scene loads. Start
 * registers every cashItems key plus the remove-ads and coin-double ids, and OnInitialized stores
 * the controller and extension provider in static fields. BuyProductID shows blockPanelObj and
 * starts a purchase, and ProcessPurchase leaves it pending. OnPurchaseComplete validates the
 * receipt locally and passes it to User.PurchaseForOffline_AOS. Only that call's callback grants
 * the reward in PushReward, hides the panel and confirms the purchase, while OnPurchaseFailed just
 * hides the panel.
 */
using AlsaVo;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

public class IAPManager : MonoBehaviour, IStoreListener
{
    private static IAPManager instance;
    public static IAPManager Instance
    {
        get
        {
            return instance;
        }
    }

    // store controller
    private static IStoreController storeController;
    /// <summary>
    /// Set together with storeController, and only by OnInitialized; IsInitialized needs both to be
    /// non-null.
    /// </summary>
    private static IExtensionProvider extensionProvider;

    // Product id
    private const string removeAds = "madtank_noads";
    private const string coinDouble = "madtank_coin_double";

    /// <summary>
    /// Each item's itemKey serves as the store product id, both when products are registered and
    /// when a purchase is rewarded.
    /// </summary>
    [SerializeField]
    DataItem[] cashItems;

    /// <summary>
    /// Shown when a purchase starts so input is blocked; hidden again by PushReward or
    /// OnPurchaseFailed.
    /// </summary>
    public GameObject blockPanelObj = null;

    private static string rewardMsg
    {
        get
        {
            return Language.Instance.Get("ConstValue","pushReward");
        }
    }

    /// <summary>
    /// Grants what the purchased id buys. The two fixed ids set permanent flags on
    /// PlayerNeedToWatchAds and hide their buttons, and any other id is looked up in cashItems,
    /// rewarded and shown in an alert.
    /// </summary>
    private void PushReward(Product product)
    {
        var id = product.definition.id;

        if (id.Equals(removeAds))
        {
            PlayerNeedToWatchAds.Instance.IsPlayerCleanAds = true;
            if(NoAdsBtn.Instance != null)
                NoAdsBtn.Instance.gameObject.SetActive(false);
            User.FirebaseLogEvent(User.EVENT_TYPE.PURCHASE_REMOVE_ADS, 0);
        }
        else if(id.Equals(coinDouble))
        {
            PlayerNeedToWatchAds.Instance.IsPlayerCoinDouble = true;
            if(CoinDoubleBtn.Instance != null)
                CoinDoubleBtn.Instance.gameObject.SetActive(false);
            User.FirebaseLogEvent(User.EVENT_TYPE.PURCHASE_COIN_DOUBLE, 0);
        }
        else
        {
            var dataItem = GetItemByProductId(id);

            dataItem.RewardProcess(true, false);
            AlertManager.Instance.RewardAlert(rewardMsg, dataItem);

            // Item indexes 0 to 6 each log their own purchase event with the amount granted; any
            // other index logs nothing.
            switch(dataItem.itemIndex)
            {
                case 0: User.FirebaseLogEvent(User.EVENT_TYPE.PURCHASE_DIA_0, dataItem.addGoodValue); break;
                case 1: User.FirebaseLogEvent(User.EVENT_TYPE.PURCHASE_DIA_1, dataItem.addGoodValue); break;
                case 2: User.FirebaseLogEvent(User.EVENT_TYPE.PURCHASE_DIA_2, dataItem.addGoodValue); break;
                case 3: User.FirebaseLogEvent(User.EVENT_TYPE.PURCHASE_DIA_3, dataItem.addGoodValue); break;
                case 4: User.FirebaseLogEvent(User.EVENT_TYPE.PURCHASE_DIA_4, dataItem.addGoodValue); break;
                case 5: User.FirebaseLogEvent(User.EVENT_TYPE.PURCHASE_DIA_5, dataItem.addGoodValue); break;
                case 6: User.FirebaseLogEvent(User.EVENT_TYPE.PURCHASE_DIA_6, dataItem.addGoodValue); break;
            }
        }

        blockPanelObj.SetActive(false);

        // Confirming only here, after the reward, completes the transaction that ProcessPurchase
        // left Pending.
        storeController.ConfirmPendingPurchase(product);
    }

    /// <summary>
    /// A linear scan that returns the first cashItems entry whose itemKey equals the id, or null
    /// when none matches.
    /// </summary>
    private DataItem GetItemByProductId(string productIdStr)
    {
        DataItem item = null;

        for (int i = 0; i < cashItems.Length; ++i)
        {
            if (cashItems[i].itemKey.Equals(productIdStr))
            {
                item = cashItems[i];
                break;
            }
        }
 
        return item;
    }

    /// <summary>
    /// Returns the store's localized price once the store is initialized, and an empty string
    /// before then.
    /// </summary>
    public static string GetLocalPriceString(string productId)
    {
        if (storeController == null)
            return string.Empty;

        return storeController.products.WithID(productId).metadata.localizedPriceString;
    }


    /// <summary>
    /// The first instance is kept across scene loads; any later one destroys its own object.
    /// </summary>
    private void Awake()
    {
        if (instance)
        {
            Destroy(this.gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(this.gameObject);
    }

    private void Start()
    {
        InitializePurchasing();
    }

    /// <summary>
    /// Stops with a message when offline. A user without a local id is first created through
    /// NewPlayerByNowData and no purchase starts, so the call has to be made again.
    /// </summary>
    public void BuyProductID(string productId)
    {
        if (Init.HasBeenUnconnected)
        {
            MessageManager.Instance.Open(ConstValue.NeedInternetConnection, 3);
            return;
        }
        if (Init.LocalUserId < 1)
        {
            PlayerDataSaveManager.Instance.NewPlayerByNowData();
            return;
        }

        blockPanelObj.SetActive(true);

        try
        {
            if (IsInitialized())
            {
                // buy the item, referencing it in the Codeless IAPButton by using the productId

                Product product = storeController.products.WithID(productId);

                // For unknown ids or unavailable products the failure is only logged, and
                // InitiatePurchase is not called, so ProcessPurchase is never reached.
                if (product != null && product.availableToPurchase)
                {
                    storeController.InitiatePurchase(product);
                }
                else
                {
                    Debug.Log("구매 실패 #1");
                }
            }
            else
            {
                Debug.Log("구매 실패 #2");
            }
        }
        catch (Exception e)
        {
            Debug.Log("구매 실패 #" + e);
        }
    }

    private bool IsInitialized()
    {
        return storeController != null && extensionProvider != null;
    }

    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }

        // Every product, the remove-ads and coin-double ids included, is registered as Consumable
        // under the same id for both the Apple and Google Play stores.
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        foreach (var item in cashItems)
        {
            string id = item.itemKey;
            builder.AddProduct(id, ProductType.Consumable, new IDs()
            {
                {id, AppleAppStore.Name },
                {id, GooglePlay.Name },
            });
        }
        AddProduct(builder, removeAds);
        AddProduct(builder, coinDouble);

        // Initialization runs asynchronously; the result comes back in OnInitialized or
        // OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    private void AddProduct(ConfigurationBuilder builder, string id)
    {
        builder.AddProduct(id, ProductType.Consumable, new IDs()
        {
            {id, AppleAppStore.Name },
            {id, GooglePlay.Name },
        });
    }

    public void RestorePurchase()
    {
        if (!IsInitialized())
        {
            return;
        }

        // Restoring goes through the Apple extension and runs only on iOS and macOS players; other
        // platforms just log a message.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            IAppleExtensions apple = extensionProvider.GetExtension<IAppleExtensions>();

            apple.RestoreTransactions((result) =>
            {
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            Debug.Log("현재 플랫폼은 지원하지 않습니다.");
        }
    }

    public void OnInitialized(IStoreController sc, IExtensionProvider ep)
    {
        storeController = sc;
        extensionProvider = ep;
    }

    public void OnInitializeFailed(InitializationFailureReason reason)
    {
        Debug.Log("초기화 실패 #" + reason);
    }

    /// <summary>
    /// Returning Pending keeps the transaction open until PushReward calls ConfirmPendingPurchase,
    /// so the store can deliver it again if the reward step is never reached.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        OnPurchaseComplete(args.purchasedProduct);

        // 보상 지급 후 ConfirmPendingPurchase로 구매 완료
        return PurchaseProcessingResult.Pending;
    }

    /// <summary>
    /// Checks the receipt against the platform tangle data and the application identifier. It
    /// returns false only when validation throws IAPSecurityException, and on success it logs each
    /// receipt's product id, date and transaction id.
    /// </summary>
    public bool CheckLocalValid(Product product)
    {
        var loadValidator = true;
        var validator = new CrossPlatformValidator(GooglePlayTangle.Data(),
            AppleTangle.Data(), Application.identifier);

        try
        {
            var result = validator.Validate(product.receipt);
            Debug.Log("Receipt is valid. Contents:");
            foreach (IPurchaseReceipt productReceipt in result)
            {
                Debug.Log(productReceipt.productID);
                Debug.Log(productReceipt.purchaseDate);
                Debug.Log(productReceipt.transactionID);
            }
        }
        catch (IAPSecurityException)
        {
            Debug.Log("Invalid receipt, not unlocking content");
            loadValidator = false;
        }

        return loadValidator;
    }

    public void OnPurchaseComplete(Product product)
    {
        var isValid = CheckLocalValid(product);

        if (!isValid)
            return;

        // The reward is granted only inside this callback; when validation fails the method
        // returns before this point and the purchase stays unconfirmed.
        User.PurchaseForOffline_AOS(product.receipt, (res) =>
        {
            PushReward(product);
        });
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        blockPanelObj.SetActive(false);
    }
}
