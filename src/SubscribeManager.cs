using System;

/// <summary>
/// The subscription: whether it runs, its free trial and the subscriber's gift. The subscription's end is
/// kept in DB ("VipEndTime", ticks), the gift's time in "SubscribeRewardTime".
/// </summary>
public class SubscribeManager
{
    /// <summary>Where the subscribe window was opened from, for analytics.</summary>
    public enum SubscribeFrom
    {
        confirm_free_active,
    }

    /// <summary>Hours that the gift's buffs and infinite hearts last.</summary>
    const int RewardHours = 24;

    public static SubscribeManager Instance;

    public SubscribeFrom subscribeFrom;
    /// <summary>When set, UISubscribeReward shows the closed box first.</summary>
    public bool isClickReward;
    /// <summary>Whether the player holds a running subscription.</summary>
    public bool HadSubscribe;
    public bool testModel;

    public SubscribeManager()
    {
        Instance = this;
        HadSubscribe = SubscribeValidity();
        PaymentManager.GetInstance().RegisterSubscriptionCallBack(OnSubscribeSuccess, OnSubscribeCancel);
    }

    public bool SubscribeValidity()
    {
        return new DateTime(DB.GetLong("VipEndTime")) > GlobalVars.TimeNow;
    }

    /// <summary>Whether the subscriber's gift (the star and colour buffs) is still in effect.</summary>
    public bool IsRewardItem()
    {
        return SubscribeValidity() && new DateTime(DB.GetLong("SubscribeRewardTime")).AddHours(RewardHours) > GlobalVars.TimeNow;
    }

    /// <summary>Records the subscription that the store reports and shows the subscriber's gift.</summary>
    public void OnSubscribeSuccess()
    {
        PaymentManager payment = PaymentManager.GetInstance();
        DB.SetLong("VipEndTime", GlobalVars.TimeNow.AddSeconds(payment.SubscribeLeftTime((int)PayIndex.Subscribe)).Ticks);
        if (payment.IsFreeTrial((int)PayIndex.Subscribe))
        {
            DB.SetInt("KEY_HAD_FREE_SUBSCRIBE", 1);
        }
        DB.Save();
        HadSubscribe = SubscribeValidity();
        isClickReward = false;
        if (LoginState.Instance.GetPopUpWindow() is UISubscribe)
        {
            LoginState.Instance.ClosePopUpWindow(false);
        }
        LoginState.Instance.PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UISubscribeReward>());
    }

    void OnSubscribeCancel()
    {
        DB.DeleteKey("VipEndTime");
        HadSubscribe = false;
    }

    /// <summary>The subscriber's gift: the star buff, infinite hearts and the colour buff.</summary>
    public void GetSubscribeReward()
    {
        DB.SetLong("SubscribeRewardTime", GlobalVars.TimeNow.Ticks);
        HeartManager.StartFreeHeart(RewardHours);
        ItemTimeLimitManager.Instance.SetItemTimeLimit(PurchasedItem.ItemPreGame_AddEatColor, RewardHours);
    }
}
