using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The store. Its coin tab ("CoinTab") lists the coin packs, each with its coins, its price and its buy
/// button ("Pack1", "Pack2", ...).
/// </summary>
public class UIStore : UIWindow
{
    /// <summary>The store's tabs.</summary>
    public enum StoreTab
    {
        COIN,
    }

    /// <summary>The tab that the next showing opens at.</summary>
    public StoreTab Tab;

    public override void OnCreate()
    {
        base.OnCreate();
        AddChildComponentMouseClick("CloseBtn", delegate ()
        {
            BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow();
        });
    }

    public override void OnShow()
    {
        base.OnShow();
        GetChildComponent<UILabel>("Title").text = Localization.Get("GoldStore");
        Transform coinTab = GetChildComponent<Transform>("CoinTab");
        coinTab.gameObject.SetActive(Tab == StoreTab.COIN);
        List<PaymentManager.PaymentSubItem> packs = PaymentManager.GetInstance().GetShopStoreCoinsPackage();
        for (int i = 0; i < packs.Count; i++)
        {
            int payIndex = packs[i].PayItem.PayIndex;
            Transform pack = UIToolkits.FindComponent<Transform>(coinTab, "Pack" + (i + 1));
            UIToolkits.FindComponent<UILabel>(pack, "Coins").text = packs[i].GiveCoins.ToString();
            UIToolkits.FindComponent<UILabel>(pack, "Price").text = "$" + packs[i].PriceStr;
            UIToolkits.AddChildComponentMouseClick(pack, "BuyBtn", delegate ()
            {
                PaymentManager.GetInstance().BuyCoins(payIndex);
            });
        }
    }

    /// <summary>Buys the gift bag of the given pay index; onSuccess runs once it is paid.</summary>
    public void BuyGiftBag(int giftId, Action onSuccess)
    {
        PaymentManager.GetInstance().BuyGiftBag(giftId, onSuccess);
    }
}
