/*
 * Wraps Unity IAP as a singleton that persists across scenes: Awake registers a fixed list of
 * consumable product ids and starts store initialization, and OnInitialized keeps the store
 * controller and extensions that store purchases need. Buy sends shop items with cost type 274 to
 * the store and all others to an in-game purchase window. ProcessPurchase maps a purchased store
 * product id back to a shop item, and FinishBuy grants that item's rewards, first deducting the
 * cost through SceneController for cost types other than 274.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Events;

public class IAPController : MonoBehaviour, IStoreListener
{
    public static IAPController instance;

    IStoreController controller;
    IExtensionProvider extensions;
    public UnityAction OnInitializedEvent;


    // SKU
    public string deal1 = "com.dralevia.wartroops.deal1";
    public static string deal2 = "com.dralevia.wartroops.deal2";
    public static string deal3 = "com.dralevia.wartroops.deal3";

    public static string cash80 = "com.dralevia.wartroops.80cash";
    public static string cash500 = "com.dralevia.wartroops.500cash";
    public static string cash1200 = "com.dralevia.wartroops.1200cash";
    public static string cash2500 = "com.dralevia.wartroops.2500cash";
    public static string cash6500 = "com.dralevia.wartroops.6500cash";
    public static string cash14000 = "com.dralevia.wartroops.14000cash";

    void Awake()
    {
        // Only the first instance initializes and persists; later copies neither replace it nor
        // start another initialization.
        if (instance == null)
        {
            instance = this;
            Initialize();
            DontDestroyOnLoad(gameObject);
        }
    }

    public void Initialize()
    {
        if (IsInitialized())
        {
            return;
        }

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(deal1, ProductType.Consumable);
        builder.AddProduct(deal2, ProductType.Consumable);
        builder.AddProduct(deal3, ProductType.Consumable);
        builder.AddProduct(cash80, ProductType.Consumable);
        builder.AddProduct(cash500, ProductType.Consumable);
        builder.AddProduct(cash1200, ProductType.Consumable);
        builder.AddProduct(cash2500, ProductType.Consumable);
        builder.AddProduct(cash6500, ProductType.Consumable);
        builder.AddProduct(cash14000, ProductType.Consumable);
        UnityPurchasing.Initialize(this, builder);
    }

    public bool IsInitialized()
    {
        // Both are assigned together in OnInitialized, so either being null means the store is not
        // ready.
        return controller != null && extensions != null;
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("IAP initialized!");
        this.controller = controller;
        this.extensions = extensions;

        if(OnInitializedEvent != null)
        {
            OnInitializedEvent();
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("IAP initialization failed!");
        Debug.Log(error);

        // Retries initialization with only deal1 registered.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(deal1, ProductType.Consumable);
        UnityPurchasing.Initialize(this, builder);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        Debug.Log("ProcessPurchase");
        // FinishBuy returns at once for the -1 of an unmatched id; the result is Complete in every
        // case, so the store treats the transaction as finished.
        int shopItemId = GetProductIdByMarketId(e.purchasedProduct.definition.id);
        FinishBuy(shopItemId);
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {

    }

    //Custom
    public void Buy(int shopItemId)
    {
        Data.ShopItemData shopItemData = Items.instance.GetShopItem(shopItemId);
        if(shopItemData == null)
        {
            return;
        }

        // For cost type 274 the item's string id goes to the store as the product id; any other
        // cost type opens the in-game purchase window.
        if(shopItemData.cost.costType == 274)
        {
            BuyProductWithRealCash(shopItemData.id);
        }
        else
        {
            UIController.instance.ShowPurchaseItemWindow(shopItemId);
        }
    }

    void BuyProductWithRealCash(string productId)
    {
        if(IsInitialized())
        {
            var product = controller.products.WithID(productId);
            // The product must be registered and currently purchasable; otherwise the request is
            // only logged.
            if(product != null && product.availableToPurchase)
            {
                controller.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    public void FinishBuy(int shopItemId)
    {
        if(shopItemId == -1)
        {
            return;
        }

        Data.ShopItemData shopItemData = Items.instance.GetShopItem(shopItemId);
        if(shopItemData == null)
        {
            return;
        }

        // Items with cost type 274 skip deduction here; for others, a failed UseCost stops before
        // any reward is granted.
        if (shopItemData.cost.costType != 274)
        {
            bool isSuccess = SceneController.instance.UseCost(shopItemData.cost.costType, shopItemData.cost.cost);
            if (!isSuccess)
            {
                return;
            }
        }

        if(shopItemData.rewards.Count > 0)
        {
            SceneController.instance.AddToEarnedRewards(shopItemData.rewards);
            SceneController.instance.CheckAndUpdateEarnedRewards();
        }

        if(shopItemData.linkedRewardItems.Count > 0)
        {
            // When key 291 or 292 is present, the crate window opens for the first key the
            // enumeration yields, which need not be either of those.
            if(shopItemData.linkedRewardItems.ContainsKey(291) || shopItemData.linkedRewardItems.ContainsKey(292) )
            {
                foreach(var key in shopItemData.linkedRewardItems)
                {
                    int id = key.Key;
                    UIController.instance.ShowCrateOpenWindow(id);
                    break;
                }
            }
        }
    }

    public Product GetProduct(string productId)
    {
        if(!IsInitialized())
        {
            return null;
        }

        // Null when the id was not registered with the store.
        return controller.products.WithID(productId);
    }

    public int GetProductIdByMarketId(string id)
    {
        // Searches every market named by the Data.ShopIDs values and each shop item within it,
        // returning the itemId of the first item whose store id matches, or -1 when none does.
        int[] items = System.Enum.GetValues(typeof(Data.ShopIDs)) as int[];
        for(int i = 0; i < items.Length; i++)
        {
            var marketItemData = Items.instance.GetMarketItem(items[i]);
            if(marketItemData != null)
            {
                var shopIds = marketItemData.GetItems();
                for(int j = 0; j < shopIds.Length; j++)
                {
                    Data.ShopItemData shopItemData = Items.instance.GetShopItem(shopIds[j]);
                    if (shopItemData != null && shopItemData.id == id)
                    {
                        return shopItemData.itemId;
                    }
                }
            }
        }

        return -1;
    }
}
