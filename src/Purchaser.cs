/*
 * Registers the consumable products with Unity IAP and then runs one purchase at a time.
 * BuyProductID stores the caller's callbacks and starts the store flow. The store later calls
 * ProcessPurchase or OnPurchaseFailed, which hand the product back through those stored callbacks.
 * Start must run before any buying, because until OnInitialized delivers the controller every
 * purchase fails at once.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// In-app purchases: kibidango packs (ScreenF1) and side stories by price (ScreenE2a), all
/// consumable, with ids packageId + ".kibidango." + count and packageId + ".side_story." + price.
/// </summary>
public class Purchaser : IStoreListener
{
    /// <summary>
    /// With a packageId of p, these counts give the ids p.kibidango.1 through p.kibidango.30, and
    /// the prices below give p.side_story.120 and so on.
    /// </summary>
    private static int[] KIBIDANGO_COUNTS = { 1, 5, 10, 30 };
    private static int[] SIDE_STORY_PRICES = { 120, 240, 360, 480 };

    public static Purchaser instance = new Purchaser();

    private IStoreController storeController;
    /// <summary>
    /// Each BuyProductID overwrites these, so only the latest caller hears the store's answer.
    /// </summary>
    private Action<Product> onSuccess;
    private Action<Product, PurchaseFailureReason> onFailed;

    private Purchaser() { }

    public void Start()
    {
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (int count in KIBIDANGO_COUNTS)
        {
            builder.AddProduct(GameConfig.instance.packageId + ".kibidango." + count, ProductType.Consumable);
        }
        foreach (int price in SIDE_STORY_PRICES)
        {
            builder.AddProduct(GameConfig.instance.packageId + ".side_story." + price, ProductType.Consumable);
        }
        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// Exactly one of the callbacks runs, once the store has answered.
    /// </summary>
    public void BuyProductID(string productId, Action<Product> onSuccess, Action<Product, PurchaseFailureReason> onFailed)
    {
        Product product = storeController == null ? null : storeController.products.WithID(productId);
        if (product == null)
        {
            Debug.Log("BuyProductID: not available " + productId);
            // The product is null here, and the reason tells the caller whether the store is still
            // uninitialized or simply lacks this id.
            onFailed(product, storeController == null ? PurchaseFailureReason.PurchasingUnavailable : PurchaseFailureReason.ProductUnavailable);
            return;
        }
        this.onSuccess = onSuccess;
        this.onFailed = onFailed;
        storeController.InitiatePurchase(product);
    }

    public void OnInitialized(IStoreController controller)
    {
        Debug.Log("Purchaser initialized");
        storeController = controller;
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        Debug.Log("ProcessPurchase: " + args.purchasedProduct.definition.id);
        onSuccess(args.purchasedProduct);
        // Complete tells the store that the consumable was delivered, so the store does not send
        // it again.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        Debug.Log("OnPurchaseFailed: " + product.definition.id + " " + reason);
        onFailed(product, reason);
    }
}
