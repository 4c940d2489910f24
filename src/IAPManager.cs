/*
 * Product ids and their types are collected through AddProduct and AddSubscribe, then handed to
 * Unity Purchasing by InitPayment, which moves the state to Initing. The store answers through
 * OnInitialized or OnInitializeFailed; these set the state, and the first one stores the
 * controller. Price and subscription queries go through that controller and give empty or false
 * until it is set. Purchases and restores are started on the controller, and their outcomes come
 * back through ProcessPurchase and OnPurchaseFailed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The store back-end over the platform's in-app purchases: it registers the catalogue's products
/// with their prices and passes the store's answers on to PaymentManager.
/// </summary>
public class IAPManager : PayImplement, IStoreListener
{
    /// <summary>
    /// Keyed by product id, so adding the same id twice keeps only the last type. Only entries
    /// present when InitPayment runs are registered with the store.
    /// </summary>
    Dictionary<string, ProductType> m_products = new Dictionary<string, ProductType>();
    IStoreController m_controller;
    /// <summary>
    /// GetInitState reports failure from creation until InitPayment is called.
    /// </summary>
    PayImplementState m_state = PayImplementState.InitFailue;

    public override void InitPayment()
    {
        m_state = PayImplementState.Initing;
        ConfigurationBuilder builder = ConfigurationBuilder.Instance();
        foreach (KeyValuePair<string, ProductType> product in m_products)
        {
            // Each product's price comes from PaymentManager's payment item for that id and is
            // converted to decimal for the builder.
            builder.AddProduct(product.Key, product.Value, (decimal)PaymentManager.GetInstance().GetPaymentItemProductID(product.Key).Price);
        }
        UnityPurchasing.Initialize(this, builder);
    }

    public override PayImplementState GetInitState()
    {
        return m_state;
    }

    public override void AddProduct(string productId)
    {
        m_products[productId] = ProductType.Consumable;
    }

    public override void AddSubscribe(string productId)
    {
        m_products[productId] = ProductType.Subscription;
    }

    /// <summary>The price without its currency sign, as the windows print "$" themselves.</summary>
    public override string GetProductPrice(string productId)
    {
        Product product = GetProduct(productId);
        // A fixed two-decimal invariant format always uses a dot separator, whatever the device
        // locale; for example, 4.5 becomes "4.50".
        return product == null ? string.Empty : product.metadata.localizedPrice.ToString("0.00", CultureInfo.InvariantCulture);
    }

    /// <summary>Whether the subscription runs; its seconds left are kept in "SubscriptionLeftTime_" + id.</summary>
    public override bool CheckSubscribe(string productId)
    {
        Product product = GetProduct(productId);
        if (product == null || !product.hasReceipt)
        {
            return false;
        }
        SubscriptionInfo info = new SubscriptionInfo(product);
        // The seconds left are measured against local DateTime.Now and are negative once the
        // subscription has expired. They are saved before isSubscribed is checked.
        DB.SetLong("SubscriptionLeftTime_" + productId, (long)(info.getExpireDate() - DateTime.Now).TotalSeconds);
        return info.isSubscribed();
    }

    public override bool IsFreeTrial(string productId)
    {
        Product product = GetProduct(productId);
        return product != null && new SubscriptionInfo(product).isFreeTrial();
    }

    /// <summary>The App Store shows its own sheet while it works; elsewhere the game shows UIWait.</summary>
    public override bool IsShowWaitUI()
    {
        return Application.platform != RuntimePlatform.IPhonePlayer;
    }

    public override void Purchase(string productId, PurchaseMethod method, string extra)
    {
        m_controller.InitiatePurchase(productId);
    }

    public override void RestorePurchases()
    {
        // Only a failed restore is reported here; restored purchases arrive through
        // ProcessPurchase.
        m_controller.RestoreTransactions(restored =>
        {
            if (!restored)
            {
                PaymentManager.GetInstance().OnPurchaseFailed(string.Empty);
            }
        });
    }

    /// <summary>Reports the dates of each subscription that the store holds.</summary>
    public override void RenewSubscriptions()
    {
        foreach (Product product in m_controller.products.all)
        {
            if (product.definition.type == ProductType.Subscription && product.hasReceipt)
            {
                SubscriptionInfo info = new SubscriptionInfo(product);
                PaymentManager.GetInstance().OnUpdateSubscriptionDate(info.getExpireDate(), info.getCancelDate());
            }
        }
    }

    Product GetProduct(string productId)
    {
        // Null until OnInitialized stores the controller.
        return m_controller == null ? null : m_controller.products.WithID(productId);
    }

    public void OnInitialized(IStoreController controller)
    {
        m_controller = controller;
        m_state = PayImplementState.InitSuccess;
        Dictionary<string, int> available = new Dictionary<string, int>();
        foreach (Product product in controller.products.all)
        {
            if (product.availableToPurchase)
            {
                // Each available product takes the next index in the store's order, so the first
                // gets 0 and the next gets 1. Unavailable products are skipped and take no index.
                available[product.definition.id] = available.Count;
            }
        }
        PaymentManager payment = PaymentManager.GetInstance();
        payment.RefreshAvailableProducts(available);
        payment.OnInitSucceed();
        payment.InitPaymentSDKResult = true;
        // This runs after PaymentManager has been told of success, so subscription dates are
        // reported to an initialised manager.
        RenewSubscriptions();
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.LogError("[IAP] init failed: " + error);
        m_state = PayImplementState.InitFailue;
        PaymentManager.GetInstance().InitPaymentSDKResult = false;
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        PaymentManager.GetInstance().OnPurchased(e.purchasedProduct.definition.id, e.purchasedProduct.receipt);
        // Complete tells the store the purchase is finished, so it is not kept pending for
        // redelivery.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        // A user cancel is reported apart from every other failure reason.
        if (reason == PurchaseFailureReason.UserCancelled)
        {
            PaymentManager.GetInstance().OnPurchaseCanceled();
        }
        else
        {
            // The store may give no product, and then the failure is reported with an empty id.
            PaymentManager.GetInstance().OnPurchaseFailed(product == null ? string.Empty : product.definition.id);
        }
    }
}
