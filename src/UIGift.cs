using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The gift-bag offer window: the current offer's rewards, its price or the videos left, the time left
/// and its picture when one is cached. Buying goes through GiftBagManager.
/// </summary>
public class UIGift : UIWindow
{
    const int RewardSlots = 4;

    /// <summary>Where the shown offer was popped; Home while the window is not out.</summary>
    public static GiftBagManager.PopPos popPos = GiftBagManager.PopPos.Home;

    UILabel m_timeLeft;
    UILabel m_price;
    UILabel m_videosLeft;
    UILabel m_videoCD;
    UIButton m_buyBtn;

    public override void OnCreate()
    {
        m_timeLeft = GetChildComponent<UILabel>("TimeLeft");
        m_price = GetChildComponent<UILabel>("Price");
        m_videosLeft = GetChildComponent<UILabel>("VideosLeft");
        m_videoCD = GetChildComponent<UILabel>("VideoCD");
        m_buyBtn = GetChildComponent<UIButton>("BuyBtn");
        AddChildComponentMouseClick("BuyBtn", () => GiftBagManager.Instance.BuyGiftBag(OnBought));
        AddChildComponentMouseClick("CloseBtn", Close);
    }

    public override void OnShow()
    {
        CloudGiftBag gift = GiftBagManager.Instance.CurrentGift;
        List<GameRewards.RewardValue> rewards = gift.Rewards.Items;
        for (int i = 0; i < RewardSlots; i++)
        {
            UISprite slot = GetChildComponent<UISprite>("Reward" + (i + 1));
            slot.gameObject.SetActive(i < rewards.Count);
            if (i < rewards.Count)
            {
                slot.spriteName = rewards[i].Type == GameRewardType.Gold ? "BoxGold" : rewards[i].Type == GameRewardType.PetPoint ? "BoxPetPoint" : rewards[i].ItemId.ToString();
                UIToolkits.FindComponent<UILabel>(slot.transform, "Num").text = "x" + rewards[i].Value;
            }
        }
        GetChildComponent<UITexture>("Img").mainTexture = gift.img;
        bool video = gift.PayIndex == -1;
        m_price.gameObject.SetActive(!video);
        m_videosLeft.gameObject.SetActive(video);
        m_videoCD.gameObject.SetActive(video);
        if (!video)
        {
            m_price.text = "$" + PaymentManager.GetInstance().GetPaymentItemByIndex(gift.PayIndex).GetDefaultSubItem().PriceStr;
        }
        OnUpdate();
    }

    /// <summary>Keeps the time left, the videos left and the video cool-down current; an offer past its hours closes.</summary>
    public override void OnUpdate()
    {
        GiftBagManager manager = GiftBagManager.Instance;
        if (manager.CurrentGift == null || manager.LeftActiveTime <= TimeSpan.Zero)
        {
            Close();
            return;
        }
        m_timeLeft.text = StringHelper.GetTimeCountDownString(manager.LeftActiveTime);
        if (manager.CurrentGift.PayIndex == -1)
        {
            m_videosLeft.text = (manager.CurrentGift.Sale - Math.Max(manager.WatchCount, 0)).ToString();
            bool coolingDown = manager.AdsCDTime > TimeSpan.Zero;
            m_videoCD.text = coolingDown ? StringHelper.GetTimeCountDownString(manager.AdsCDTime) : string.Empty;
            m_buyBtn.isEnabled = !coolingDown && manager.IsGiftPackAdsReady();
        }
    }

    public override void OnCloseWindow()
    {
        popPos = GiftBagManager.PopPos.Home;
    }

    /// <summary>Runs after a video or once the rewards have been shown; a bought offer closes.</summary>
    void OnBought()
    {
        if (GiftBagManager.Instance.HasBuyCurrent)
        {
            Close();
        }
    }

    void Close()
    {
        BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow();
    }
}
