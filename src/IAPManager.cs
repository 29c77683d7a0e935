/*
 * Sells one non-consumable "premium" product through Unity IAP, acting as its own store listener.
 * InitializePurchasing registers the product and starts initialization; OnInitialized stores the
 * controller and extensions, and Initialized needs both. BuyPremium goes through BuyProductID, and
 * the store answers in ProcessPurchase, which unlocks paid mode through
 * GameStateController.BecomePaid.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPManager: Singleton<IAPManager>, IStoreListener {

    IStoreController controller;
    IExtensionProvider extensions;

    string productIDPremium = "premium";
    
    void Start(){
        // Skipped once a controller exists, so a repeated Start does not initialize again.
        if (controller == null) {
            InitializePurchasing();
        }
    }

    public void InitializePurchasing() {

        // Keeps UnityPurchasing.Initialize from running a second time once a store is up.
        if (Initialized()) {
            return;
        }
        
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        builder.AddProduct(productIDPremium, ProductType.NonConsumable);

        UnityPurchasing.Initialize(this, builder);
    }

    public bool Initialized()
    {
        return (controller != null && extensions != null);
    }

    public void BuyPremium() {

        BuyProductID (productIDPremium);
    }

    void BuyProductID(string productId)
    {

        // Each failure here only logs; the caller gets no result.
        if (Initialized()) {

            Product product = controller.products.WithID (productId);

            if (product != null && product.availableToPurchase) {
                Debug.Log (string.Format ("Purchasing product asychronously: '{0}'", product.definition.id));
                controller.InitiatePurchase (product);
            } else {
                Debug.Log ("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else {
            Debug.Log ("BuyProductID FAIL. Not initialized.");
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
        this.controller = controller;
        this.extensions = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error) {
        
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) {

        // Ordinal match against the single product id; any other id is logged and not granted.
        if (String.Equals(args.purchasedProduct.definition.id, productIDPremium, StringComparison.Ordinal)){
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            GameStateController.Instance.BecomePaid();
        }
        else {
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        // Complete is returned for every product, telling Unity IAP the purchase is finished and
        // need not be delivered again.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product i, PurchaseFailureReason p) {
        
    }
}
