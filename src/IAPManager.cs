/*
 * Registers a single consumable product with Unity IAP under store-specific IDs and keeps the
 * store controller once initialization succeeds.
 */
using UnityEngine;
using System.Runtime.CompilerServices;
using UnityEngine.Purchasing;

public class IAPManager:IStoreListener {

    private IStoreController controller;
    private IExtensionProvider extensions;

    // Hook into Unity IAP:
    public IAPManager() {
        // builder2 refers to the same builder, so the product added to it is part of the
        // configuration passed to Initialize.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        ConfigurationBuilder builder2 = builder;
        string id = "100_gold_coins";
        ProductType type = ProductType.Consumable;
        IDs ids = new IDs();
        ids.Add("100_gold_coins_google", new string[] { "GooglePlay" });
        ids.Add("100_gold_coins_mac", new string[] { "MacAppStore" });
        builder2.AddProduct(id, type, ids);
        UnityPurchasing.Initialize(this, builder);
    }

    // callbacks:
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
        this.controller = controller;
        this.extensions = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error) {
    }

    /// <summary>
    /// Returning Complete tells Unity IAP that each purchase is finished, so no pending state is
    /// kept for it.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) {
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product i, PurchaseFailureReason p) {
    }
}
