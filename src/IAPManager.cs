/*
 * Sells the products listed in IAPSettings through Unity IAP and records what was bought in
 * GameData. Start registers every item under its store id and starts the store. Until
 * OnInitialized hands over the controller, every lookup returns null, so buying fails at once
 * while restore and the subscription check do nothing. A purchase keeps one pending callback;
 * ProcessPurchase or OnPurchaseFailed then reports the outcome through FinishPurchase. Every grant
 * saves GameData straight away.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Sells the products of IAPSettings through Unity IAP and grants them in GameData.
/// </summary>
public class IAPManager : MonoBehaviour, IStoreListener
{
    [SerializeField] private IAPSettings iapSettings;

    private IStoreController storeController;
    /// <summary>
    /// Holds one pending purchase at a time; calling BuyProduct again before the first ends
    /// replaces the earlier callback.
    /// </summary>
    private Action<bool> purchaseCallback;

    public static IAPManager Instance { get; private set; }

    private bool IsInitialized
    {
        get { return storeController != null; }
    }

    private void Awake()
    {
        // The last IAPManager to wake becomes Instance.
        Instance = this;
    }

    private void Start()
    {
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        foreach (var item in iapSettings.buyItems)
        {
            builder.AddProduct(item.CurrentStoreId, GetProductType(item));
        }

        // Initialisation runs asynchronously and reports through OnInitialized or
        // OnInitializeFailed; if it fails, storeController stays null.
        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// Calls back false at once when the store is not ready or the item is unknown; otherwise with
    /// the outcome of the purchase.
    /// </summary>
    public void BuyProduct(BuyItemData buyItem, Action<bool> callback)
    {
        Product product = GetProduct(buyItem);

        if (product == null)
        {
            callback?.Invoke(false);
            return;
        }

        // The callback is stored before starting the purchase, because the result arrives later
        // through ProcessPurchase or OnPurchaseFailed.
        purchaseCallback = callback;
        storeController.InitiatePurchase(product);
    }

    /// <summary>
    /// Grants again every product the store reports as owned.
    /// </summary>
    public void RestorePurchases()
    {
        if (!IsInitialized)
        {
            return;
        }

        foreach (var item in iapSettings.buyItems)
        {
            Product product = GetProduct(item);

            // Ownership is read from the local receipt, so nothing is granted if no receipt is
            // present.
            if (product != null && product.hasReceipt)
            {
                Grant(item.buyItemType);
            }
        }
    }

    /// <summary>
    /// Keeps VIP while the VipAccess subscription is owned; otherwise VIP is taken away.
    /// </summary>
    public void CheckSubscription()
    {
        if (!IsInitialized)
        {
            return;
        }

        // If VipAccess is missing from the settings, GetProduct returns null and VIP is removed.
        // If the store is not ready, the method returns earlier and VIP is kept.
        Product product = GetProduct(iapSettings.GetBuyItemData(EBuyItemType.VipAccess));

        if (product != null && product.hasReceipt)
        {
            return;
        }

        GameData.Instance.DisableVip();
        GameData.Instance.Save();
    }

    public string GetPriceProduct(EBuyItemType type)
    {
        Product product = GetProduct(iapSettings.GetBuyItemData(type));

        if (product == null)
        {
            return string.Empty;
        }

        return product.metadata.localizedPriceString;
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        storeController = controller;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.LogWarning("[IAPManager::OnInitializeFailed] " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        // The item is found by the store id of the bought product. An unknown id grants nothing
        // and reports failure, yet the purchase is still completed.
        var item = iapSettings.GetBuyItemData(e.purchasedProduct.definition.id);

        if (item != null)
        {
            Grant(item.buyItemType);
        }

        FinishPurchase(item != null);
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        Debug.Log("[IAPManager::OnPurchaseFailed] " + product.definition.id + ": " + reason);
        FinishPurchase(false);
    }

    private void FinishPurchase(bool isSuccess)
    {
        // The field is cleared before the callback runs, so a callback that starts a new purchase
        // keeps its own callback.
        var callback = purchaseCallback;
        purchaseCallback = null;
        callback?.Invoke(isSuccess);
    }

    private void Grant(EBuyItemType type)
    {
        switch (type)
        {
            case EBuyItemType.RemoveAds:
                GameData.Instance.DisableAds();
                break;
            case EBuyItemType.VipAccess:
                // VIP also records that the subscription is paid. CheckSubscription can later
                // disable VIP, but it does not reset this flag.
                GameData.Instance.IsSubscriptionPaid = true;
                GameData.Instance.EnableVip();
                break;
        }

        GameData.Instance.Save();
    }

    /// <summary>
    /// Null when the store is not ready or the item is not one of its products.
    /// </summary>
    private Product GetProduct(BuyItemData item)
    {
        // A null item covers ids that GetBuyItemData could not find.
        if (!IsInitialized || item == null)
        {
            return null;
        }

        return storeController.products.WithID(item.CurrentStoreId);
    }

    private static ProductType GetProductType(BuyItemData item)
    {
        // Consumable is checked first, so an item flagged as both consumable and subscription is
        // registered as consumable.
        if (item.isConsumable)
        {
            return ProductType.Consumable;
        }

        if (item.isSubscription)
        {
            return ProductType.Subscription;
        }

        return ProductType.NonConsumable;
    }
}
