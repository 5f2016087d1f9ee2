// The game's store: Unity IAP with the products the store window sells (the full game and a 2000-gem pack); each
// purchase or restore answers through the caller's callback, and the full game counts as bought while its receipt exists.
using System;
using UnityEngine;
using UnityEngine.Purchasing;

public class TorderioStore : MonoBehaviour, IStoreListener
{
    const string FullGame = "full_game_device";
    const string GemPack = "pack_currency1";
    const int GemPackGems = 2000;
    static TorderioStore store;
    IStoreController controller;
    IExtensionProvider extensions;
    Action<Product, bool> done;

    public static TorderioStore instance
    {
        get
        {
            if (!store)
            {
                store = new GameObject("TorderioStore").AddComponent<TorderioStore>();
            }
            return store;
        }
    }

    public void Awake()
    {
        store = this;
        DontDestroyOnLoad(gameObject);
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(FullGame, ProductType.NonConsumable);
        builder.AddProduct(GemPack, ProductType.Consumable);
        UnityPurchasing.Initialize(this, builder);
    }

    public static bool HasFullGame()
    {
        return store && store.controller != null && store.controller.products.WithID(FullGame).hasReceipt;
    }

    public string GetPrice(string productId)
    {
        return controller == null ? "" : controller.products.WithID(productId).metadata.localizedPriceString;
    }

    public void BuyProductID(string productId, Action<Product, bool> callback)
    {
        if (controller == null)
        {
            Debug.LogWarning("Store not ready, cannot buy " + productId);
            return;
        }
        done = callback;
        controller.InitiatePurchase(productId);
    }

    public void RestorePurchases(Action<Product, bool> callback)
    {
        if (extensions == null)
        {
            Debug.LogWarning("Store not ready, cannot restore");
            return;
        }
        done = callback;
        extensions.GetExtension<IAppleExtensions>().RestoreTransactions(ok => Debug.Log("Restore finished: " + ok));
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        this.controller = controller;
        this.extensions = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.LogWarning("Store unavailable: " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        if (e.purchasedProduct.definition.id == GemPack)
        {
            User.Current.Gems += GemPackGems;
            User.Save();
        }
        Answer(e.purchasedProduct, true);
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        Debug.Log("Purchase failed: " + reason);
        Answer(product, false);
    }

    void Answer(Product product, bool succeed)
    {
        if (done != null)
        {
            done(product, succeed);
        }
    }
}
