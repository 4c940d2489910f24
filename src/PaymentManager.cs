/*
 * Keeps the in-game store catalogue, the coin balance and the purchase flow on top of a
 * PayImplement, here an IAPManager. Init loads saved totals and the coin balance from DB, builds
 * PaymentItems from the "PaymentItems" text table, registers every product id with the
 * implementation and then starts it unless DelayInit is set. A purchase starts in Pay, which
 * records the item, sub-item and callback being bought and hands the product id to the
 * implementation. OnPurchased only queues the product id and receipt; Update later drains that
 * queue, records statistics and runs the stored buy callback or a per-index default. The failure
 * and cancel handlers close the wait UI, resume or end the running level and may show an
 * interstitial ad.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Newtonsoft.Json;
using SolviRo;
using UnityEngine.UI;
using GameAnalyticsSDK;
using GameAnalyticsSDK.Wrapper;
using Facebook.Unity;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// A process-wide singleton reached through GetInstance; the constructor itself writes m_instance,
/// so every new instance replaces the one returned afterwards.
/// </summary>
public class PaymentManager  
{
    private static PaymentManager m_instance;

    /// <summary>
    /// BuyCoins, BuyItem and BuyGiftBag refuse to start a purchase while this is false; it starts
    /// false and this class only reads it.
    /// </summary>
    public bool InitPaymentSDKResult = false;
    /// <summary>
    /// When true, Init builds the catalogue and registers products but skips InitPayment, and
    /// Reconnect can start it later.
    /// </summary>
    public static bool DelayInit = false;

    /// <summary>
    /// Catalogue of purchasable entries, normally one per PayIndex, each holding a sub-item per
    /// PurchaseMethod; LoadPaymentItems fills it and RefreshAvailableProducts prunes it.
    /// </summary>
    List<PaymentItem> PaymentItems = new List<PaymentItem>();

    // 当前所使用的支付实现
    private PayImplement m_payImplement;

    /// <summary>
    /// Order id for the purchase in progress, set in Pay from DateTime.UtcNow.Ticks and sent to
    /// TDGAVirtualCurrency in OnChargeRequest and again, after success, in OnChargeSuccess, so both
    /// calls carry the same id.
    /// </summary>
    public long CurPurchasingOrder;

    private PurchaseMethod m_payingMethod;

    /// <summary>
    /// Default PurchaseMethod used wherever no method is given: AddPaymentItem, Pay, the lookup
    /// helpers and GetDefaultSubItem all key SubItems by it. Each assignment is logged.
    /// </summary>
    public PurchaseMethod PayingMethod { 
        get 
        { 
            return m_payingMethod; 
        }

        set
        {
            m_payingMethod = value;
            Debug.Log("[Payment]-------------------------------------- PayingMethod = " + value);
        }
    }
    public PayPriority PaymentPriority;

    /// <summary>
    /// Success callback for the purchase started by Pay or Restore. Update runs it once for the
    /// first queued success and then clears it, and whether it is set decides if statistics and
    /// purchase totals are recorded.
    /// </summary>
    System.Action m_buyCallback;

    /// <summary>
    /// Both subscription callbacks are invoked by OnUpdateSubscriptionDate without a null check, so
    /// RegisterSubscriptionCallBack must run before subscription dates arrive.
    /// </summary>
    System.Action m_subscriptionCallback;

    System.Action m_subscriptionCancelCallback;

    /// <summary>
    /// Item and sub-item being bought. Pay sets them, Update overwrites them from each queued
    /// product id before running callbacks and clears both once its queue is drained, so
    /// OnBuyCoinPackageSuccess and PaymentSuccessStatistics see them only during Update or right
    /// after Pay.
    /// </summary>
    PaymentItem m_currentPayingItem = null;

    PaymentSubItem m_currentPayingSubItem = null;

    /// <summary>
    /// Lifetime purchase totals kept in static fields and mirrored to DB keys of the same names.
    /// Init reads them, and Update writes them after each success that has a buy callback;
    /// PurchaseTime is stored as DateTime ticks.
    /// </summary>
    public static float PurchaseInTotal;

    public static int PurchaseCount;

    public static DateTime PurchaseTime;

    public static int PurchaseStage;

    bool m_isLockOrder;

    /// <summary>
    /// Callbacks keyed by PayIndex that Update runs for a success when no buy callback is waiting.
    /// LoadPaymentItems registers OnBuyCoinPackageSuccess here for each row that grants coins.
    /// </summary>
    Dictionary<int, System.Action> m_defaultCallBackMap = new Dictionary<int, System.Action>();

    /// <summary>
    /// Cart type passed to the GameAnalytics business events in PaymentSuccessStatistics.
    /// </summary>
    public string CartType = "Unknow";
    /// <summary>
    /// Coin balance held as an ObscuredInt and mirrored to DB key "Coins" and
    /// LocalUser.Current.Coins by Init, ReloadCoins, AddCoins and ConsumeCoins.
    /// </summary>
    ObscuredInt m_coinCount = 0;

    public PaymentManager()
    {
        m_instance = this;
    }

    /// <summary>
    /// Creates the instance lazily; the constructor assigns m_instance, which is why the result of
    /// new is not stored here.
    /// </summary>
    public static PaymentManager GetInstance()
    {
        if(m_instance == null)
            new PaymentManager();
        return m_instance;
    }

    /// <summary>
    /// Init has to run first, since m_payImplement is only created there.
    /// </summary>
    public void RenewSubscriptions()
    {
        m_payImplement.RenewSubscriptions();
    }

    /// <summary>
    /// Drops every sub-item whose ProductId is missing from productsMap and every item left without
    /// sub-items, and copies the map value into Order for the rest. Each removal breaks out of its
    /// loop and sets invalid, which triggers a fresh pass; recursion stops after a pass with no
    /// removals. Example: an item with sub-items for ids a and b and a map {a:2} gets Order 2 on a
    /// and loses b, and the second pass removes nothing.
    /// </summary>
    public void RefreshAvailableProducts(Dictionary<string, int> productsMap)
    {
        bool invalid = false;
        foreach(PaymentItem item in PaymentItems)
        {
            foreach (var subitem in item.SubItems)
            {
                int order = 0;
                if(!productsMap.TryGetValue(subitem.Value.ProductId, out order))
                {
                    // The break right after Remove is required, because continuing to enumerate a
                    // Dictionary after changing it throws InvalidOperationException.
                    item.SubItems.Remove(subitem.Key);
                    invalid = true;
                    break;
                }

                // Writing Order on the value object leaves the dictionary itself unchanged, so
                // enumeration can go on.
                item.SubItems[subitem.Key].Order = order;
            }

            // This check also runs after a sub-item break, so an item emptied in this pass is
            // removed at once; that removal breaks the outer loop for the same reason.
            if (item.SubItems.Count == 0)
            {
                PaymentItems.Remove(item);
                invalid = true;
                break;
            }
        }

        if (invalid)
        {
            RefreshAvailableProducts(productsMap);
        }
    }

    /// <summary>
    /// Order matters: coins and purchase totals come from DB first, then the catalogue is loaded,
    /// then every product is registered with the implementation, and only then is InitPayment
    /// called, so the implementation knows all product ids when it starts.
    /// </summary>
    public void Init()
    {
        // The JellyJam skin names the interstitial placements shown after a failed or cancelled
        // purchase; for other skins both keep their initial values.
        if (GameEnviroment.Instance.CurSkin == SkinName.JellyJam)
        {
            faileAdid = "purchaseFailed";
            cancelAdid = "purchaseCancel";
        }

        m_coinCount = DB.GetInt("Coins");
        LocalUser.Current.Coins = m_coinCount;
        PurchaseInTotal = DB.GetFloat("PurchaseInTotal");
        PurchaseCount = DB.GetInt("PurchaseCount");
        PurchaseTime = new DateTime(DB.GetLong("PurchaseTime"));
        PurchaseStage = DB.GetInt("PurchaseStage");

        m_payImplement = new IAPManager();
        LoadPaymentItems();
        AddProductsToPayImplement();

        if (m_payImplement != null && (!DelayInit))
        {
            m_payImplement.InitPayment();
        }
    }

    /// <summary>
    /// Replaces the PriceStr read from the table with the price string the implementation reports
    /// for each product id. An empty result keeps the table value, so a product the store did not
    /// price still shows one.
    /// </summary>
    public void OnInitSucceed()
    {
        foreach(PaymentItem item in PaymentItems)
        {
            foreach(var subItem in item.SubItems)
            {
                string priceStr = m_payImplement.GetProductPrice(subItem.Value.ProductId);
                if (priceStr != string.Empty)
                {
                    subItem.Value.PriceStr = priceStr;
                }
            }
        }
    }

    /// <summary>
    /// Items flagged isSubscription register all their sub-items through AddSubscribe and the rest
    /// through AddProduct. Init runs this after LoadPaymentItems, so each loaded product id is
    /// registered.
    /// </summary>
    void AddProductsToPayImplement()
    {
        foreach (PaymentItem item in PaymentItems)
        {
            foreach (var subitem in item.SubItems)
            {
                if(item.isSubscription)
                {
                    m_payImplement.AddSubscribe(subitem.Value.ProductId);
                }
                else
                {
                    m_payImplement.AddProduct(subitem.Value.ProductId);
                }
            }
        }
    }


    public PayImplement CurremtPayImplement
    {
        get
        {
            return m_payImplement;
        }
    }

    public enum PaymentGiveType
    {
        Gold = 0,
        HeartLimit = 3
    }


    /// <summary>
    /// One way to buy a PaymentItem: its product id, display price string, numeric price,
    /// PurchaseMethod, coins granted and the order set by RefreshAvailableProducts. PayItem points
    /// back to the owning entry.
    /// </summary>
    public class PaymentSubItem
    {
        /// <summary>
        /// Target maximum heart count used by OnBuyCoinPackageSuccess; 0 turns the heart raise off.
        /// </summary>
        public int AddMaxHeartCount = 0;
        public PaymentItem PayItem;

        public string ProductId
        {
            get;
            set;
        }

        public string PriceStr 
        {
            get;
            set;
        }

        public float Price
        {
            get;
            set;
        }

        public PurchaseMethod PayType
        {
            get;
            set;
        }

        public int GiveCoins
        {
            get;
            set;
        }

        /// <summary>
        /// Set from the value RefreshAvailableProducts finds for ProductId; the lower value wins in
        /// GetMinOrderSubItem and GetMinSubOrder.
        /// </summary>
        public int Order
        {
            get;
            set;
        }

        public string SdkPayType
        {
            get;
            set;
        }

    }

    /// <summary>
    /// A catalogue entry identified by PayIndex, holding at most one PaymentSubItem per
    /// PurchaseMethod because SubItems is keyed by it.
    /// </summary>
    public class PaymentItem
    {
        public PaymentItem()
        {
            SubItems = new Dictionary<PurchaseMethod, PaymentSubItem>();
        }

        public int PayIndex
        {
            get;
            set;
        }

        public string ItemName
        {
            get;
            set;
        }

        public Dictionary<PurchaseMethod, PaymentSubItem> SubItems
        {
            get;
            set;
        }

        /// <summary>
        /// Marks entries listed by GetShopStoreCoinsPackage and reported as CoinPack in statistics;
        /// AddPaymentItem sets it from coins &gt; 0 or from showInStore.
        /// </summary>
        public bool CoinPackage
        {
            get;
            set;
        }

        /// <summary>
        /// Key passed to Adjust.Instance.TrackRevenue in PaymentSuccessStatistics.
        /// </summary>
        public string adjustKey
        {
            get;
            set;
        }

        public bool isSubscription
        {
            get;
            set;
        }


        /// <summary>
        /// Dictionary.Add throws ArgumentException if the entry already has a sub-item for payType,
        /// so only one table row per PayIndex and method is allowed.
        /// </summary>
        public PaymentSubItem AddPaymentSubItem(string productId, string priceStr, float price, PurchaseMethod payType, int coins)
        {
            PaymentSubItem item = new PaymentSubItem();
            item.ProductId = productId;
            item.PriceStr = priceStr;
            item.Price = price;
            item.GiveCoins = coins;
            item.PayItem = this;
            item.PayType = payType;

            SubItems.Add(payType, item);
            return item;
        }

        /// <summary>
        /// Looks up the sub-item for the current PayingMethod; the indexer throws
        /// KeyNotFoundException when the entry has none for it.
        /// </summary>
        public PaymentSubItem GetDefaultSubItem()
        {
            return SubItems[PaymentManager.GetInstance().PayingMethod];
        }

        /// <summary>
        /// A linear scan that returns the sub-item with the lowest Order, the first one enumerated
        /// on a tie, or null for an entry without sub-items.
        /// </summary>
        public PaymentSubItem GetMinOrderSubItem()
        {
            PaymentSubItem minOrderItem = null; 
            foreach(PaymentSubItem item in SubItems.Values)
            {
                if(minOrderItem == null)
                {
                    minOrderItem = item;
                }
                else if(item.Order < minOrderItem.Order)
                {
                    minOrderItem = item;
                }
            }

            return minOrderItem;
        }

        /// <summary>
        /// Works like GetMinOrderSubItem but returns the number. An entry with no sub-items, or
        /// whose orders are all 9999 or more, yields 9999 and so loses to any lower order in
        /// GetMinOrderItem.
        /// </summary>
        public int GetMinSubOrder()
        {
            int minorder = 9999;
            foreach (PaymentSubItem item in SubItems.Values)
            {
                if (item.Order < minorder)
                {
                    minorder = item.Order;
                }
            }

            return minorder;
        }
    }

    /// <summary>
    /// Adds a sub-item to the entry with this payindex and creates the entry first if none exists;
    /// payType None means the current PayingMethod. CoinPackage is decided by the coins of the
    /// first row only. The entry is returned so a caller can set more flags, as LoadPaymentItems
    /// does with isSubscription.
    /// </summary>
    public PaymentItem AddPaymentItem(int payindex, string itemName, string productId, string priceStr, float price, int coins, PurchaseMethod payType = PurchaseMethod.None)
    {
        if (payType == PurchaseMethod.None)
        {
            payType = PayingMethod;
        }

        PaymentItem item = null;
        // There is no break, so with duplicate PayIndex entries the last one gets the sub-item.
        for (int i = 0; i < PaymentItems.Count; i++)
        {
            if (PaymentItems[i].PayIndex == payindex)
            {
                item = PaymentItems[i];
            }
        }

        PaymentSubItem subItem = null;
        if(item == null)
        {
            PaymentItems.Add(new PaymentItem()
            {
                ItemName = itemName,
                PayIndex = payindex,
                CoinPackage = (coins > 0)
            });

            item = PaymentItems[PaymentItems.Count - 1];
        }

        subItem = item.AddPaymentSubItem(productId, priceStr, price, payType, coins);
        subItem.PayItem = item;

        return item;
    }

    /// <summary>
    /// Creates an entry with no sub-items and throws on a duplicate index; showInStore becomes
    /// CoinPackage.
    /// </summary>
    public PaymentItem AddPaymentItem(int payindex, string itemName, bool showInStore = false)
    {
        if(PaymentItems.Count(p => p.PayIndex == payindex) > 0)
        {
            throw new Exception("duplicate payindex!");
        }

        PaymentItems.Add(new PaymentItem()
        {
            ItemName = itemName,
            PayIndex = payindex,
            CoinPackage = showInStore
        });

        return PaymentItems[PaymentItems.Count - 1];
    }

    public PaymentItem GetPaymentItemByIndex(int payindex)
    {
        for(int i = 0; i < PaymentItems.Count; i++)
        {
            if(PaymentItems[i].PayIndex == payindex)
            {
                return PaymentItems[i];
            }
        }

        return null;
    }

    /// <summary>
    /// ItemName.Equals compares ordinally and is case-sensitive; the first match wins.
    /// </summary>
    public PaymentItem GetPaymentItemByName(string name)
    {
        for (int i = 0; i < PaymentItems.Count; i++)
        {
            if (PaymentItems[i].ItemName.Equals(name))
            {
                return PaymentItems[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the sub-item for the current PayingMethod from the first entry with this index that
    /// has one, or null when the index is unknown or lacks that method.
    /// </summary>
    public PaymentSubItem GetPaymentSubItem(int payindex)
    {
        return PaymentItems.Where(p => (p.PayIndex == payindex && p.SubItems.ContainsKey(PayingMethod)))
            .Select(p => p.SubItems[PayingMethod])
            .FirstOrDefault();
    }

    public PaymentSubItem GetPaymentSubItem(int payindex, PurchaseMethod payMethod)
    {
        var paymentItem = PaymentItems.Where(p => p.PayIndex == payindex).FirstOrDefault();
        if(paymentItem == null)
        {
            return null;
        }
        else
        {
            if(paymentItem.SubItems.ContainsKey(payMethod))
            {
                return paymentItem.SubItems[payMethod];
            }
            else
            {
                return null;
            }
        }

    }

    /// <summary>
    /// Returns a PaymentSubItem rather than an entry: the first sub-item in catalogue order whose
    /// ProductId equals id, or null. Update uses it to map a store product id back to the
    /// catalogue.
    /// </summary>
    public PaymentSubItem GetPaymentItemProductID(string id)
    {
        foreach(PaymentItem item in PaymentItems)
        {
            foreach(var subitem in item.SubItems)
            {
                if(subitem.Value.ProductId == id)
                {
                    return subitem.Value;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Runs InitPayment again on the existing implementation; before Init it does nothing.
    /// </summary>
    public void Reconnect()
    {
        if(m_payImplement != null)
            m_payImplement.InitPayment();
    }

    /// <summary>
    /// Re-reads the balance from DB and pushes it to LocalUser, discarding the value held in
    /// memory.
    /// </summary>
    public void ReloadCoins()
    {
        m_coinCount = DB.GetInt("Coins");
        LocalUser.Current.Coins = m_coinCount;
    }

    /// <summary>
    /// 是否是订阅物品
    /// </summary>
    public bool IsSubscribe(int payindex)
    {
        // An unknown index returns false; a known one must have a sub-item for PayingMethod, or
        // the indexer below throws.
        var payItem = GetPaymentItemByIndex (payindex);
        if (payItem == null)
        {
            return false;
        }
        return m_payImplement.CheckSubscribe(payItem.SubItems[PayingMethod].ProductId);
    }

    /// <summary>
    /// Returns the value saved under SubscriptionLeftTime_ plus the product id when IsSubscribe
    /// reports a subscription, and -1 otherwise.
    /// </summary>
    public long SubscribeLeftTime(int payindex)
    {

        if (IsSubscribe(payindex))
        {
            var payitem = GetPaymentItemByIndex(payindex);
            if (payitem == null)
            {
                return -1;
            }
            return DB.GetLong("SubscriptionLeftTime_" + payitem.SubItems[PayingMethod].ProductId);
        }

        return -1;
    }

    public bool IsFreeTrial(int payindex)
    {
        var payItem = GetPaymentItemByIndex(payindex);
        if (payItem == null)
        {
            return false;
        }
        return m_payImplement.IsFreeTrial(payItem.SubItems[PayingMethod].ProductId);
    }

    /// <summary>
    /// Ignores counts below 1. The new balance is written to DB and saved right away, and a balance
    /// above 100 deletes LowCoinsTime, the key ConsumeCoins sets when the balance drops under 100.
    /// At exactly 100 neither happens. Example: 90 plus 20 gives 110 and clears LowCoinsTime.
    /// </summary>
    public void AddCoins(int count,bool bPlaySound = true)
    {
        if (count < 1)
        {
            return;
        }

        if (GlobalVars.UseSFX && bPlaySound)
        {
            AudioController.Play("Purchase");
        }

        m_coinCount += count;
        DB.SetInt("Coins", m_coinCount);
        DB.Save();
        LocalUser.Current.Coins = m_coinCount;
        if (m_coinCount > 100)
        {
            DB.DeleteKey("LowCoinsTime");
        }
    }

    /// <summary>
    /// Returns true only when count is positive, the balance is below 100000000 and covers count.
    /// On success it subtracts, adds to TotalCostGold and mission progress and, in festival mode,
    /// to festival analytics. Example: a balance of 150 minus 60 leaves 90, and because 90 &lt; 100
    /// LowCoinsTime is stamped with the current ticks unless it already exists.
    /// </summary>
    public bool ConsumeCoins(int count)
    {
        if (count <= 0)
            return false;
        
        // Any balance at or above 100000000 blocks spending entirely; the error is logged only
        // when EnableGA is on.
        if (m_coinCount >= 100000000)
        {
            if (GameEnviroment.Instance.EnableGA)
            {
                Debug.LogError("Coins Error!!!");
            }
            return false;
        }

        if (m_coinCount >= count)
        {
            m_coinCount = m_coinCount - count;
            LocalUser.Current.GameStatistics.TotalCostGold += count;
            DB.SetInt("Coins", m_coinCount);
            LocalUser.Current.Coins = m_coinCount;
            MissionManager.Instance.AddProgress(MissionManager.MissionType.SpendCoins, count);

            if (m_coinCount < 100 && !DB.HasKey("LowCoinsTime"))
            {
                DB.SetLong("LowCoinsTime", GlobalVars.TimeNow.Ticks);
            }

            if (FestivalManager.Instance.isFestivalMode)
            {
                FestivalManager.Instance.CoinConsumeAnalytics(count);
            }

            return true;
        }
        return false;
    }

    /// <summary>
    /// The callback defaults to OnBuyCoinPackageSuccess, which credits the sub-item's coins and
    /// shows a message. Here payType comes before callback, unlike BuyItem.
    /// </summary>
    public void BuyCoins(int index, PurchaseMethod payType = PurchaseMethod.None ,System.Action callback = null)
    {
        if (GameEnviroment.Instance.HideStore == 1)
        {
            UIMessageBox.Show(Localization.Get("StoreHided"));
            return;
        }

        // Until the SDK reports ready, PaymentNotReady is shown. Closing it returns control to the
        // level: in normal, challenge or riddle mode a level with StepLimit 0 that failed on
        // StepLimit gets the end UI, and any other gets ResumeGame.
        if (!InitPaymentSDKResult)
        {
            UIMessageBox.Show(Localization.Get("PaymentNotReady"), true, () =>
            {
                if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Normal || GlobalVars.CurAppFlow == TAppFlow.GameMode_Challenge || GlobalVars.CurAppFlow == TAppFlow.GameMode_Riddle)
                {
                    if (GameLogic.Singleton.PlayingStageData.StepLimit == 0 && GameLogic.Singleton.GetFailReason() == TGameFailReason.StepLimit)
                    {
                        GameState.Instance.PopUpGameEndUI();
                    }
                    else
                    {
                        GameLogic.Singleton.ResumeGame();
                    }
                }

            });
            return;
        }

        if (callback == null)
        {
            callback = OnBuyCoinPackageSuccess;
        }
        Pay(index, callback, payType);
    }

    /// <summary>
    /// Same guards as BuyCoins, but the callback is used as given. A null one leaves m_buyCallback
    /// null, so Update falls back to the default callback for the index and skips the purchase
    /// statistics.
    /// </summary>
    public void BuyItem(int index, System.Action callback = null, PurchaseMethod payType = PurchaseMethod.None)
    {
        if (GameEnviroment.Instance.HideStore == 1)
        {
            UIMessageBox.Show(Localization.Get("StoreHided"));
            return;
        }

        if (!InitPaymentSDKResult)
        {
            UIMessageBox.Show(Localization.Get("PaymentNotReady"), true, () =>
            {
                if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Normal || GlobalVars.CurAppFlow == TAppFlow.GameMode_Challenge || GlobalVars.CurAppFlow == TAppFlow.GameMode_Riddle)
                {
                    if (GameLogic.Singleton.PlayingStageData.StepLimit == 0 && GameLogic.Singleton.GetFailReason() == TGameFailReason.StepLimit)
                    {
                        GameState.Instance.PopUpGameEndUI();
                    }
                    else
                    {
                        GameLogic.Singleton.ResumeGame();
                    }
                }

            });
            return;
        }

        Pay(index, callback, payType);
    }

    /// <summary>
    /// Follows the same flow as BuyItem.
    /// </summary>
    public void BuyGiftBag(int index, System.Action callback = null, PurchaseMethod payType = PurchaseMethod.None)
    {
        if (GameEnviroment.Instance.HideStore == 1)
        {
            UIMessageBox.Show(Localization.Get("StoreHided"));
            return;
        }

        if (!InitPaymentSDKResult)
        {
            UIMessageBox.Show(Localization.Get("PaymentNotReady"), true, () =>
            {
                if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Normal || GlobalVars.CurAppFlow == TAppFlow.GameMode_Challenge || GlobalVars.CurAppFlow == TAppFlow.GameMode_Riddle)
                {
                    if (GameLogic.Singleton.PlayingStageData.StepLimit == 0 && GameLogic.Singleton.GetFailReason() == TGameFailReason.StepLimit)
                    {
                        GameState.Instance.PopUpGameEndUI();
                    }
                    else
                    {
                        GameLogic.Singleton.ResumeGame();
                    }
                }

            });
            return;
        }
        Pay(index, callback, payType);
    }

    /// <summary>
    /// Skips the InitPaymentSDKResult check that the other Buy methods make; Pay still deals with a
    /// failed or running init.
    /// </summary>
    public void BuySubscribe(int index, System.Action callback = null, PurchaseMethod payType = PurchaseMethod.None)
    {
        if (GameEnviroment.Instance.HideStore == 1)
        {
            UIMessageBox.Show(Localization.Get("StoreHided"));
            return;
        }

        Pay(index, callback, payType);
    }


    /// <summary>
    /// Points m_buyCallback at SubscribeManager's success handler, so restored products that reach
    /// Update take the statistics branch; a 15 second wait window is shown meanwhile.
    /// </summary>
    public void Restore()
    {
        m_buyCallback = SubscribeManager.Instance.OnSubscribeSuccess;

        UIWindowManager.Singleton.GetUIWindow<UIWait>().StartWait(15f, "Wait to Restore!");
        m_payImplement.RestorePurchases();
    }

    public void RegisterSubscriptionCallBack(System.Action sucCallBack, System.Action cancelCallBack)
    {
        Debug.Log("RegisterSubscriptionCallBack");
        m_subscriptionCallback = sucCallBack;
        m_subscriptionCancelCallback = cancelCallBack;
    }

    /// <summary>
    /// Always returns false; both parameters are ignored.
    /// </summary>
    public bool CheckBook(int index, System.Action callback = null)
    {
        return false;
    }

    /// <summary>
    /// A later registration for the same index replaces the earlier one.
    /// </summary>
    public void RegisterDefaultCallBack(int index, System.Action callback)
    {
        m_defaultCallBackMap[index] = callback;
    }


    /// <summary>
    /// Starts a purchase for the entry with this index. The init-state checks come first: a failed
    /// init is retried and the call returns without buying, so the caller has to try again, and an
    /// init in progress simply returns. It then picks the sub-item, records the callback and order
    /// id, reports the charge request and hands the product id to the implementation.
    /// </summary>
    public void Pay(int index, System.Action callback = null, PurchaseMethod payMethod = PurchaseMethod.None)
    {
        if (m_payImplement != null && (m_payImplement.GetInitState() == PayImplementState.InitFailue))
        {
            m_payImplement.InitPayment();
            return;
        }
        //Already Initing
        else if(m_payImplement != null && (m_payImplement.GetInitState() == PayImplementState.Initing))
        {
            return;
        }

        m_currentPayingItem = GetPaymentItemByIndex(index);

        if(payMethod == PurchaseMethod.None)
        {
            payMethod = PayingMethod;
        }

        // When the entry has no sub-item for the method, the first one in the dictionary is used
        // instead and its PayType drives the purchase. An entry without sub-items ends the call
        // quietly and leaves m_buyCallback untouched.
        if (!m_currentPayingItem.SubItems.TryGetValue(payMethod, out m_currentPayingSubItem))
        {
            Debug.Log("PayingMethod " + payMethod.ToString() + "  in " + m_currentPayingItem.ItemName + "  is not available!");

            if(m_currentPayingItem.SubItems.Count > 0)
            {
                m_currentPayingSubItem = m_currentPayingItem.SubItems.Values.FirstOrDefault();
            }
            else
            {
                return;
            }

            Debug.Log("Change to " + m_currentPayingSubItem.PayType.ToString());
        }


        Debug.Log("[Payment] index = " + index + "  itemName = " + m_currentPayingItem.ItemName + "  payindex = "+ m_currentPayingItem.PayIndex);

        // Stored before the purchase starts because the result arrives later, through OnPurchased
        // and Update.
        m_buyCallback = callback;

        if (m_currentPayingItem == null)
        {
            throw new Exception("Payment method =" + PayingMethod + " index=" + index + "  not found");
        }

        if (GameEnviroment.Instance.EnableGA)
        {
            GA_Wrapper.AddDesignEvent("WantToPurchase", m_currentPayingSubItem.Price, null);
        }

        CurPurchasingOrder = DateTime.UtcNow.Ticks;

        // Gold reported with the charge request is the sub-item's GiveCoins when positive;
        // otherwise it is the sum of Gold rewards of the first type 0 gift bag in CapsConfig with
        // the same PayIndex. Example: rewards of Gold 500, another type and Gold 200 give 700.
        // Errors while reading the config are logged and keep the sum reached so far.
        int giveGold = 0;
        if (m_currentPayingSubItem.GiveCoins > 0)
        {
            giveGold = m_currentPayingSubItem.GiveCoins;
        }
        else
        {
            try
            {
                var gfits = CapsConfig.GiftBags.Where(p => p.type == 0 && p.PayIndex == m_currentPayingItem.PayIndex).ToList();
                if (gfits.Count > 0)
                {
                    for (int i = 0; i < gfits[0].Rewards.Items.Count; i++)
                    {
                        if (gfits[0].Rewards.Items[i].Type == GameRewardType.Gold)
                        {
                            giveGold += gfits[0].Rewards.Items[i].Value;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }
        }

        // Challenge mode prefixes the item name with Challenge_, so those charge requests are
        // reported apart from the others.
        if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Challenge)
        {
            TDGAVirtualCurrency.OnChargeRequest(CurPurchasingOrder.ToString(), "Challenge_" + m_currentPayingItem.ItemName, m_currentPayingSubItem.Price, GameEnviroment.Instance.Currency, giveGold, m_currentPayingSubItem.PayType.ToString());
        }
        else
        {
            TDGAVirtualCurrency.OnChargeRequest(CurPurchasingOrder.ToString(), m_currentPayingItem.ItemName, m_currentPayingSubItem.Price, GameEnviroment.Instance.Currency, giveGold, m_currentPayingSubItem.PayType.ToString());
        }


        if (m_payImplement.IsShowWaitUI())
        {
            UIWindowManager.Singleton.GetUIWindow<UIWait>().StartWait(60f, Localization.Get("UIPayWait"));
        }

        // Resume ads are switched off for the time of the purchase; OnPurchased,
        // OnPurchaseCanceled and OnPurchaseFailed (once its message is closed) switch them back
        // on.
        GlobalVars.Ads.SetResumeAdOff(true);

        m_payImplement.Purchase(m_currentPayingSubItem.ProductId, m_currentPayingSubItem.PayType, string.Empty);

    }

    /// <summary>
    /// Sub-items for the current PayingMethod of every CoinPackage entry, in catalogue order;
    /// entries without that method are left out.
    /// </summary>
    public List<PaymentSubItem> GetShopStoreCoinsPackage()
    {
        return PaymentItems.Where(p => p.CoinPackage).Where(p => p.SubItems.ContainsKey(PayingMethod)).Select(p => p.SubItems[PayingMethod]).ToList();
    }

    public List<PaymentSubItem> GetShopStoreCoinsPackage(PurchaseMethod method)
    {
        return PaymentItems.Where(p => p.CoinPackage).Where(p => p.SubItems.ContainsKey(method)).Select(p => p.SubItems[method]).ToList();
    }

    /// <summary>
    /// Largest GiveCoins minus ten times the price, with that product truncated to int. Example:
    /// 1200 coins at 9.99 give 1200 - 99 = 1101. An empty list returns 0.
    /// </summary>
    public int GetMaxGiveGold(PurchaseMethod method)
    {
        var list = GetShopStoreCoinsPackage(method);
        if(list.Count > 0)
        {
            return list.Max(p => (p.GiveCoins - (int)(p.Price * 10)));
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Counts CoinPackage entries whatever their methods, so it can exceed the count of
    /// GetShopStoreCoinsPackage.
    /// </summary>
    public int GetShopStoreCoinsPackageCount()
    {
        return PaymentItems.Where(p => p.CoinPackage).Count();
    }

    /// <summary>
    /// Successful purchases waiting for Update, keyed by product id with the receipt as value; a
    /// second success for the same product id before Update runs is dropped.
    /// </summary>
    Dictionary<string, string> m_purchaseSucceedList = new Dictionary<string, string>();

    /// <summary>
    /// Interstitial placement ids for the failed and cancelled paths, set in Init for the JellyJam
    /// skin.
    /// </summary>
    string faileAdid = string.Empty;
    string cancelAdid = string.Empty;
    /// <summary>
    /// Only queues the result and turns resume ads back on; rewards and callbacks run later in
    /// Update.
    /// </summary>
    public void OnPurchased(string productID, string receipt = "")
    {
        GlobalVars.Ads.SetResumeAdOff(false);

        if (!m_purchaseSucceedList.ContainsKey(productID))
        {
            m_purchaseSucceedList.Add(productID, receipt);
        }
    }

    /// <summary>
    /// Closes the wait window, which also ends the one Restore opened, then decides the
    /// subscription state. A cancel date in 2017 or later, or an expiry in the past while
    /// GetVipDays is above -1, runs the cancel callback; otherwise a negative GetVipDays runs the
    /// success callback. True means a callback ran.
    /// </summary>
    public bool OnUpdateSubscriptionDate(DateTime expiredDate, DateTime cancelDate)
    {
        Debug.Log("OnUpdateSubscriptionDate + ex=" + expiredDate.ToString() + " cancel = " + cancelDate.ToString());
        UIWindowManager.Singleton.GetUIWindow<UIWait>().EndWait();
        //2017年1月1号之前的都无视
        if (cancelDate.Year >= 2017)
        {
            m_subscriptionCancelCallback.Invoke();
            return true;
        }

        // Example: an expiry yesterday with GetVipDays returning 3 runs the cancel callback;
        // DateTime.Now is local time and expiredDate is compared as given.
        if(expiredDate < DateTime.Now && LocalUser.Current.GetVipDays() > -1)
        {
            m_subscriptionCancelCallback.Invoke();
            return true;
        }

        //if this user has vip from free ,do not show tip
        if (LocalUser.Current.GetVipDays() < 0)
        {
            m_subscriptionCallback.Invoke();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Only the wait window and the message happen at once; the level resume, pay score, resume-ads
    /// flag and optional interstitial run when the message box's callback fires.
    /// </summary>
    public void OnPurchaseFailed(string productID, string receipt = "")
    {
        UIWindowManager.Singleton.GetUIWindow<UIWait>().EndWait();
        UIMessageBox.Show(Localization.Get("PurchaseFailed"), true, ()=> {
            if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Normal || GlobalVars.CurAppFlow == TAppFlow.GameMode_Challenge || GlobalVars.CurAppFlow == TAppFlow.GameMode_Riddle)
            {
                if (GameLogic.Singleton.PlayingStageData.StepLimit == 0 && GameLogic.Singleton.GetFailReason() == TGameFailReason.StepLimit)
                {
                    GameState.Instance.PopUpGameEndUI();
                }
                else
                {
                    GameLogic.Singleton.ResumeGame();
                }
            }

            LocalUser.Current.ChangePayScore(PayScores.TryToBuy, 0);
            GlobalVars.Ads.SetResumeAdOff(false);
            // The interstitial is tried only for users without remove-ads, and the analytics
            // events fire only when ShowInsertAD returns true and EnableGA is on.
            if (!GlobalVars.Ads.HasBuyRemoveAds && GlobalVars.Ads.ShowInsertAD(false, faileAdid))
            {
                if (GameEnviroment.Instance.EnableGA)
                {
                    GA_Wrapper.AddDesignEvent("Ads:PurchaseFailed", null);
                    UnityEngine.Analytics.AnalyticsEvent.Custom("Ads:PurchaseFailed");
                }
            }
            }, "UIMessageTitle");
    }

    /// <summary>
    /// Unlike OnPurchaseFailed, the level resume, pay score and ad steps run immediately rather
    /// than after the message is closed.
    /// </summary>
    public void OnPurchaseCanceled()
    {
        UIWindowManager.Singleton.GetUIWindow<UIWait>().EndWait();
        UIMessageBox.Show(Localization.Get("PurchaseCancelled"), true, null, "UIMessageTitle");
        if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Normal || GlobalVars.CurAppFlow == TAppFlow.GameMode_Challenge || GlobalVars.CurAppFlow == TAppFlow.GameMode_Riddle)
        {
            if (GameLogic.Singleton.PlayingStageData.StepLimit == 0 && GameLogic.Singleton.GetFailReason() == TGameFailReason.StepLimit)
            {
                GameState.Instance.PopUpGameEndUI();
            }
            else
            {
                GameLogic.Singleton.ResumeGame();
            }
        }
        LocalUser.Current.ChangePayScore(PayScores.TryToBuy, 0);
        GlobalVars.Ads.SetResumeAdOff(false);
        if (!GlobalVars.Ads.HasBuyRemoveAds && GlobalVars.Ads.ShowInsertAD(false, cancelAdid))
        {
            if (GameEnviroment.Instance.EnableGA)
            {
                GA_Wrapper.AddDesignEvent("Ads:PurchaseCancel", null);
                UnityEngine.Analytics.AnalyticsEvent.Custom("Ads:PurchaseCancel");
            }
        }
    }

    /// <summary>
    /// Parameterless form so it can be stored as a System.Action in m_buyCallback or
    /// m_defaultCallBackMap.
    /// </summary>
    public void OnBuyCoinPackageSuccess()
{
        OnBuyCoinPackageSuccess(true);
    }

    /// <summary>
    /// Credits the current sub-item's GiveCoins, so it relies on m_currentPayingSubItem, which
    /// Update sets before invoking callbacks. MaxHeartCount is only ever raised: with
    /// AddMaxHeartCount 6 and a current maximum of 5 it becomes 6 and is saved, while a current 6
    /// stays as is. The message shows the coins granted.
    /// </summary>
    public void OnBuyCoinPackageSuccess(bool isShowMessage)
    {
        int givegolds = 0;

        CoinsEvent = "Store_Coins";
        AddCoins(m_currentPayingSubItem.GiveCoins);

        givegolds += m_currentPayingSubItem.GiveCoins;

        int extraGiveHeartCount = 0;
        if (m_currentPayingSubItem.AddMaxHeartCount > 0 && GameEnviroment.Instance.PurchaseExtraHeart && HeartManager.MaxHeartCount < m_currentPayingSubItem.AddMaxHeartCount)
        {
            HeartManager.MaxHeartCount = m_currentPayingSubItem.AddMaxHeartCount;

            extraGiveHeartCount = m_currentPayingSubItem.AddMaxHeartCount;

            DB.SetInt("MaxHeartCount",HeartManager.MaxHeartCount);
        }

        if (isShowMessage)
        {
            if (extraGiveHeartCount > 0)
            {
                UIMessageBox.Show(string.Format(Localization.Get("PurchaseSucceedAndAddHeardTo6"), givegolds), false, null, "UIMessageTitle");
            }
            else
            {
                UIMessageBox.Show(string.Format(Localization.Get("PurchaseSucceed"), givegolds), false, null, "UIMessageTitle");
            }
        }
    }

    public PaymentItem GetCurrentPaymentItem()
    {
        return m_currentPayingItem;
    }

    public PaymentSubItem GetCurrentPaymentSubItem()
    {
        return m_currentPayingSubItem;
    }

    /// <summary>
    /// Label of the last coin source, set to Store_Coins by OnBuyCoinPackageSuccess.
    /// </summary>
    public static string CoinsEvent = string.Empty;
    /// <summary>
    /// Drains the success queue filled by OnPurchased. For each product id it finds the sub-item,
    /// makes it current and updates GameStatistics, then runs either m_buyCallback with totals and
    /// analytics or the default callback for the index, and adds to the pay score. Because
    /// m_buyCallback is cleared after its first use, further items in the same drain go through the
    /// default map.
    /// </summary>
    public void Update()
    {
        if (m_purchaseSucceedList.Count > 0)
        {
            UIWindowManager.Singleton.GetUIWindow<UIWait>().EndWait();
            foreach (var kv in m_purchaseSucceedList)
            {
                PaymentSubItem paidItem = null;
                try
                {

                    // Unknown product ids are skipped here; the Clear at the end still removes
                    // them from the queue.
                    paidItem = GetPaymentItemProductID(kv.Key);

                    if (paidItem == null)
                    {
                        continue;
                    }
                    // Making the delivered product current is what lets the callbacks and
                    // PaymentSuccessStatistics work on it, whatever Pay last selected.
                    m_currentPayingSubItem = paidItem;
                    m_currentPayingItem = paidItem.PayItem;

                    if (LocalUser.Current.GameStatistics != null)
                    {
                        LocalUser.Current.GameStatistics.HasPayment = true;
                        LocalUser.Current.GameStatistics.PayGetGolds(paidItem.PayItem.PayIndex, paidItem.GiveCoins);
                        if (paidItem.Price > LocalUser.Current.GameStatistics.MaxPurchase)
                            LocalUser.Current.GameStatistics.MaxPurchase = paidItem.Price;
                    }

                    if (m_buyCallback != null)
                    {
                        // Runs before PurchaseInTotal grows, so its FirstPay check sees the total
                        // from before this purchase.
                        PaymentSuccessStatistics(kv.Value);
                        PurchaseInTotal += paidItem.Price;
                        DB.SetFloat("PurchaseInTotal", PurchaseInTotal);

                        // Pre-increment saves the new count: 3 becomes 4 in both the field and DB.
                        DB.SetInt("PurchaseCount", ++PurchaseCount);

                        PurchaseTime = GlobalVars.TimeNow;
                        DB.SetLong("PurchaseTime", PurchaseTime.Ticks);

                        PurchaseStage = LocalUser.Current.StageAvailableCount;
                        DB.SetInt("PurchaseStage", PurchaseStage);

                        if (FestivalManager.Instance.isFestivalMode)
                        {
                            FestivalManager.Instance.PurchaseAnalytics(paidItem.Price);
                        }

                        // Once the lifetime total reaches the PurchaseRemoveAds threshold, ads are
                        // marked as removed; this code only sets the flag.
                        if (PurchaseInTotal >= GameEnviroment.Instance.PurchaseRemoveAds)
                        {
                            GlobalVars.Ads.HasBuyRemoveAds = true;
                        }

                        m_buyCallback();
                        m_buyCallback = null;
                    }
                    else
                    {
                        System.Action def;
                        if (m_defaultCallBackMap.TryGetValue(paidItem.PayItem.PayIndex, out def))
                        {
                            def();
                        }
                    }

                    // Runs on both branches; the price is truncated, so 4.99 counts as 4.
                    LocalUser.Current.ChangePayScore(PayScores.Buy, (int)paidItem.Price);
                }
                catch (Exception e)
                {
                    // An exception in one item is logged and the loop moves on to the next, so one
                    // bad entry does not block the rest.
                    Debug.LogError(e.ToString());
                }
            }

            // Reset after the whole batch so later callers do not reuse a delivered item; the
            // queue is cleared after the foreach, as removing during enumeration would throw.
            m_currentPayingItem = null;
            m_currentPayingSubItem = null;
            m_purchaseSucceedList.Clear();
        }
    }

    /// <summary>
    /// Records one successful purchase: a persisted PaymentCount and, when EnableGA is on,
    /// GameAnalytics business events, per-stage or per-challenge design events and first-pay events
    /// for a first purchase. TDGA charge success and Adjust revenue are reported outside that
    /// check.
    /// </summary>
    void PaymentSuccessStatistics(string receipt = "")
    {
        DB.SetInt("PaymentCount", DB.GetInt("PaymentCount", 0) + 1);

        // The stage key pads the available stage count to three digits, 7 giving Stage007.
        string stageKey = string.Format("Stage{0:D3}", LocalUser.Current.StageAvailableCount);
        string productId;
        if (m_currentPayingItem.CoinPackage)
        {
            productId = "CoinPack";
        }
        else
        {
            productId = "GiftBag";
        }

        if (GameEnviroment.Instance.EnableGA)
        {
            if (!string.IsNullOrEmpty(receipt))
            {
                Debug.Log("receipt = " + receipt);
                // A non-empty receipt is parsed as JSON whose Payload field is itself JSON with
                // json and signature fields, which go to the Google Play business event; parse
                // errors reach the try block in Update.
                Newtonsoft.Json.Linq.JObject recepitJson = Newtonsoft.Json.Linq.JObject.Parse(receipt);
                Newtonsoft.Json.Linq.JObject recepitTransactionReceipt = null;
                recepitTransactionReceipt = Newtonsoft.Json.Linq.JObject.Parse(recepitJson["Payload"].ToString());

                // Subscriptions get no business event on either branch, only the design and
                // resource events below.
                if (!m_currentPayingItem.isSubscription)
                {
                    // The price is sent in hundredths, 2.50 becoming 250.
                    GameAnalytics.NewBusinessEventGooglePlay(
                        GameEnviroment.Instance.Currency, (int)(m_currentPayingSubItem.Price * 100f), productId, m_currentPayingItem.ItemName,
                        CartType, recepitTransactionReceipt["json"].ToString(), recepitTransactionReceipt["signature"].ToString());
                }
            }
            else
            {
                if (!m_currentPayingItem.isSubscription)
                {
                    GameAnalytics.NewBusinessEvent(
                    GameEnviroment.Instance.Currency,
                    (int)(m_currentPayingSubItem.Price * 100f),
                    productId,
                    m_currentPayingItem.ItemName,
                    CartType);
                }
            }

            if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Challenge)
            {
                GA_Wrapper.AddDesignEvent("BuyCoins:Challenge" + ChallengeManager.CurrChallengeProgress, m_currentPayingSubItem.Price, null);

                string eventID = "BuyCoins:Challenge" + ChallengeManager.CurrChallengeProgress;
                Dictionary<string, object> dic = new Dictionary<string, object>();
                dic.Add("num", m_currentPayingSubItem.Price);
                UnityEngine.Analytics.AnalyticsEvent.Custom(eventID, dic);
            }
            else
            {
                GA_Wrapper.AddDesignEvent("BuyCoins:" + stageKey, m_currentPayingSubItem.Price, null);

                string eventID = "BuyCoins:" + stageKey;
                Dictionary<string, object> dic = new Dictionary<string, object>();
                dic.Add("num", m_currentPayingSubItem.Price);
                UnityEngine.Analytics.AnalyticsEvent.Custom(eventID, dic);
            }

            // True only when the lifetime total before this purchase is below 0.01, because Update
            // adds the price after this method returns.
            if (PurchaseInTotal < 0.01f)
            {
                UnityEngine.Analytics.AnalyticsEvent.Custom("FirstPay");
                string eventID = "FirstBuyPlayTime:" + m_currentPayingItem.ItemName;
                Dictionary<string, object> dic = new Dictionary<string, object>();
                dic.Add("time", BaseApplication.BaseSingleton.GetPlayTime());
                UnityEngine.Analytics.AnalyticsEvent.Custom(eventID, dic);
                UnityEngine.Analytics.AnalyticsEvent.Custom("FirstBuyStageCount:" + stageKey);
                GA_Wrapper.AddDesignEvent("FirstPay", null);
                GA_Wrapper.AddDesignEvent("FirstBuyPlayTime:" + m_currentPayingItem.ItemName, BaseApplication.BaseSingleton.GetPlayTime(), null);
                GA_Wrapper.AddDesignEvent("FirstBuyStageCount:" + stageKey, null);

                if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Challenge)
                {
                    GA_Wrapper.AddDesignEvent("Challenge:FirstPay", null);
                }

                if (TimeStageManager.Instance.Active)
                {
                    GA_Wrapper.AddDesignEvent("TimeStage:1stPay", null);
                    UnityEngine.Analytics.AnalyticsEvent.Custom("TimeStage:1stPay");
                }

                FB.LogAppEvent("FirstPayment");
            }

            GA_Wrapper.AddResourceEvent(GAResourceFlowType.Source, "Coins", m_currentPayingSubItem.GiveCoins, "Purchase", "goldPack", null);

            // Unlike the 1stPay event above, this one fires on every purchase while TimeStage is
            // active, the first included.
            if (TimeStageManager.Instance.Active)
            {
                GA_Wrapper.AddDesignEvent("TimeStage:2ndPay", null);
                UnityEngine.Analytics.AnalyticsEvent.Custom("TimeStage:2ndPay");
            }
        }

        TDGAVirtualCurrency.OnChargeSuccess(CurPurchasingOrder.ToString());

        // Copied to a local so the callback still refers to this item if it runs after Update has
        // set m_currentPayingItem to null.
        PaymentManager.PaymentItem curr = m_currentPayingItem;

        Adjust.Instance.TrackVerfyRevenue(() =>
        {
            // Revenue uses the sub-item for PayingMethod at the time the callback runs, which need
            // not be the one that was bought.
            Adjust.Instance.TrackRevenue(curr.adjustKey, curr.GetDefaultSubItem().Price);
        });


    }

    /// <summary>
    /// Returns the found entry with the lowest GetMinSubOrder, keeping the earlier one on ties;
    /// unknown indexes are skipped and null means none matched. Example: orders 3 and 1 pick the
    /// second, and an entry without sub-items counts as 9999.
    /// </summary>
    public PaymentItem GetMinOrderItem(PayIndex[] indexes)
    {
        List<PaymentItem> foundItems = new List<PaymentItem>();

        for(int i = 0; i < indexes.Length; i++)
        {
            PaymentItem item = GetPaymentItemByIndex((int)indexes[i]);
            if(item != null)
            {
                foundItems.Add(item);
            }
        }

        PaymentItem minOrderItem = null;
        foreach(PaymentItem item in foundItems)
        {
            if(minOrderItem == null)
            {
                minOrderItem = item;
            }
            else if(item.GetMinSubOrder() < minOrderItem.GetMinSubOrder())
            {
                minOrderItem = item;
            }
        }

        return minOrderItem;
    }


    /// <summary>
    /// Makes the same selection as the PayIndex[] overload, taking plain int indexes.
    /// </summary>
    public PaymentItem GetMinOrderItem(List<int> indexes)
    {
        List<PaymentItem> foundItems = new List<PaymentItem>();

        for (int i = 0; i < indexes.Count; i++)
        {
            PaymentItem item = GetPaymentItemByIndex(indexes[i]);
            if (item != null)
            {
                foundItems.Add(item);
            }
        }

        PaymentItem minOrderItem = null;
        foreach (PaymentItem item in foundItems)
        {
            if (minOrderItem == null)
            {
                minOrderItem = item;
            }
            else if (item.GetMinSubOrder() < minOrderItem.GetMinSubOrder())
            {
                minOrderItem = item;
            }
        }

        return minOrderItem;
    }

    /// <summary>
    /// The catalogue from the table "PaymentItems": pay index, name, product id, price in dollars,
    /// coins, product type. The coin packs grant their coins even when no buyer waits for them.
    /// </summary>
    void LoadPaymentItems()
    {
        // Clearing first makes a reload replace the catalogue instead of appending to it.
        PaymentItems.Clear();
        string text = ResourceManager.Singleton.LoadTextFile("PaymentItems");
        foreach (string[] row in new ConfigOperator().ReadTextTable(text, new string[] { "\t", " " }))
        {
            int index = int.Parse(row[0]);
            int coins = int.Parse(row[4]);
            // Column 3 is used twice: as the display string, and parsed with the invariant culture
            // so 4.99 reads as 4.99 under any device locale. A parse failure in column 0, 3 or 4
            // throws out of Init.
            AddPaymentItem(index, row[1], row[2], row[3], float.Parse(row[3], System.Globalization.CultureInfo.InvariantCulture), coins)
                .isSubscription = row[5] == "Subscription";
            if (coins > 0)
            {
                // RegisterDefaultCallBack overwrites by index, so several rows for one index leave
                // a single registration.
                RegisterDefaultCallBack(index, OnBuyCoinPackageSuccess);
            }
        }
    }
}
