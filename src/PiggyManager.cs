/*
 * Runs a tiered piggy bank: level stars are turned into coins held in the current tier's piggy, a
 * countdown of timeLimit days starts once it is full, and opening it pays out rewards and moves on
 * to the next tier. The per-tier settings come from PiggyConfig, a map keyed by PiggyType. The
 * persisted properties write to DB in their setters, so any assignment to them is saved at once.
 * The constructor registers the singleton and runs Init, but CurrType and CurrCoin are only
 * settled by IsCanOpenPiggy, which must run before the getters that index PiggyConfig[CurrType].
 * Opening and ClearPiggy reset the shared state, and opening also re-runs IsCanOpenPiggy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameAnalyticsSDK.Wrapper;

public class PiggyManager : BaseManager
{
	/// <summary>
	/// Set by the constructor; Reload clears it before building a replacement.
	/// </summary>
	public static PiggyManager Instance;
    /// <summary>
    /// DB keys for the persisted state. A missing open-time key reads back as DateTime.MinValue,
    /// which the code treats as "no countdown running".
    /// </summary>
    public const string KEY_PIGGY_TYPE = "KEY_PIGGY_TYPE";
    public const string KEY_PIGGY_COIN = "KEY_PIGGY_COIN";
    public const string KEY_PIGGY_OPEN_TIME = "KEY_PIGGY_OPEN_TIME";
    public const string KEY_ALREADY_MIN_COIN = "KEY_ALREADY_MIN_COIN";
    public const string KEY_PIGGY_DAILY_PUSH = "KEY_PIGGY_DAILY_PUSH";
    public const string KEY_PIGGY_RESET_TIMES = "KEY_PIGGY_RESET_TIMES"; 

    /// <summary>
    /// Set to true in IsCanOpenPiggy when a full piggy's countdown runs out, and then GetCountDown
    /// returns zero. Nothing in this class sets it back to false; only a new instance starts at
    /// false.
    /// </summary>
    public bool IsClearCountDown = false;
	/// <summary>
	/// The first construction becomes Instance and loads state through Init. Any later construction
	/// throws while Instance is still set, which is why Reload nulls it first.
	/// </summary>
	public PiggyManager()
	{
    		if(Instance == null)
    		{
   				Instance = this;
				Init ();
    		}
    		else
    		{
    			throw(new Exception("重复的单例!"));
    		}
	}

    private int currCoin;
    /// <summary>
    /// 存贮在小猪里的金币
    /// </summary>
    /// <value>The curr coin.</value>
    public int CurrCoin
    {
        get { return currCoin; }
        // Every assignment writes DB, so each += in AddCoinToPiggy costs one write.
        set 
        {
            currCoin = value;
            DB.SetInt(KEY_PIGGY_COIN, currCoin);
        }
    }

    private PiggyType currType;
    /// <summary>
    /// 当前小猪类型
    /// </summary>
    /// <value>The type of the curr.</value>
    public PiggyType CurrType
    {
        get { return currType; }
        // Stored as the enum's int value. OpenPiggy advances tiers with += 1, so it depends on the
        // enum order Free, paid levels, Finish.
        set 
        {
            currType = value;
            DB.SetInt(KEY_PIGGY_TYPE, (int)currType);
        }
    }

    private DateTime openTime;
    /// <summary>
    /// 存贮金币满后的开始倒计时时间
    /// </summary>
    /// <value>The open date.</value>
    public DateTime OpenTime
    {
        get { return openTime; }
        // Holds the moment the piggy became full; GetCountDown measures the remaining timeLimit
        // days from it.
        set 
        {
            openTime = value;
            DB.SetDateTime(KEY_PIGGY_OPEN_TIME, openTime);
        }
    }

    /// <summary>
    /// 是否有开启免费小猪
    /// </summary>
    public bool isPiggyOpen = false;
    /// <summary>
    /// 从进入有小猪的关卡后完成关卡的次数
    /// </summary>
    /// <value>The pig finish level times.</value>
    public int FinishLevelTimes { get; set; }
    /// <summary>
    /// Persisted as 1 or 0 and read back as "greater than 0".
    /// </summary>
    private bool alreadyMinCoin = false;
    /// <summary>
    /// 到达过最少能开启的金额
    /// </summary>
    /// <value><c>true</c> if already reach min coin; otherwise, <c>false</c>.</value>
    public bool AlreadyMinCoin
    {
        get { return alreadyMinCoin; }
        set 
        {
            alreadyMinCoin = value;
            int trueCanOpen = 0;
            if (value)
            {
                trueCanOpen = 1;
            }

            DB.SetInt(KEY_ALREADY_MIN_COIN, trueCanOpen);
        }
    }
    /// <summary>
    /// 当前关卡是否能开启小猪
    /// </summary>
    /// <value><c>true</c> if this level can open; otherwise, <c>false</c>.</value>
    public bool ThisLevelCanOpen { get; set; }

    /// <summary>
    /// 小猪金币是否有增加
    /// </summary>
    /// <value><c>true</c> if is coins add; otherwise, <c>false</c>.</value>
    public bool IsCoinAdd { get; set; }

    /// <summary>
    /// 小猪配置项
    /// </summary>
    public Dictionary<PiggyType, PiggyData> PiggyConfig;

    /// <summary>
    /// 小猪被砸碎的次数
    /// </summary>
    private int piggyResetTimes;
    /// <summary>
    /// 小猪被砸碎的次数
    /// </summary>
    /// <value>The pig reset times.</value>
    public int PiggyResetTimes
    {
        get{ return piggyResetTimes; }
        set 
        { 
            piggyResetTimes = value;
            DB.SetInt(KEY_PIGGY_RESET_TIMES, value);
        }
    }

    /// <summary>
    /// 是否在登陆时弹出小猪推送
    /// </summary>
    /// <value><c>true</c> if push on login; otherwise, <c>false</c>.</value>
    public bool PushOnLogin { get; set; }

    /// <summary>
    /// 主界面小猪满 弹出推送
    /// </summary>
    /// <value><c>true</c> if push on full; otherwise, <c>false</c>.</value>
    public bool PushOnFull { get; set; }

    /// <summary>
    /// Clearing Instance first lets the new constructor pass its duplicate check and register
    /// itself.
    /// </summary>
    public override void Reload()
    {
        Instance = null;
        new PiggyManager();
    }

    /// <summary>
    /// When OpenPiggy is off it returns before anything loads, so PiggyConfig stays unassigned and
    /// no stored values are read. Otherwise LoadPiggyData runs before PiggyConfigMap is taken.
    /// </summary>
    private void Init()
	{
        if (!GameEnviroment.Instance.OpenPiggy)
        {
            isPiggyOpen = false;
            return;
        }

        LoadPiggyData();

        // These assignments go through the setters, so the values just read are written back.
        // Coins and type are not read here; IsCanOpenPiggy does that.
        AlreadyMinCoin = DB.GetInt(KEY_ALREADY_MIN_COIN, 0) > 0;
        PiggyConfig = CapsConfig.Instance.PiggyConfigMap;
        FinishLevelTimes = 0;
        PiggyResetTimes = DB.GetInt(KEY_PIGGY_RESET_TIMES, 0);
    }

    /// <summary>
    /// 判断当前游戏是否需要开启小猪
    /// </summary>
    public void IsCanOpenPiggy()
    {
        if (!GameEnviroment.Instance.OpenPiggy)
        {
            isPiggyOpen = false;
            return;
        }

        // Before the player reaches the Free tier's threshold, everything resets to Null. For
        // example, with openLevel 5 it needs 4 finished stages, so with 3 this branch runs.
        if (LocalUser.Current.FinishedStageCount < PiggyConfig[PiggyType.Free].openLevel - 1)
        {
            CurrType = PiggyType.Null;
            CurrCoin = 0;
            DB.DeleteKey(KEY_PIGGY_OPEN_TIME);
            isPiggyOpen = false;
            return;
        }

        // Reads the saved tier; the setter writes the same value straight back.
        CurrType = (PiggyType)DB.GetInt(KEY_PIGGY_TYPE, 0);
        // All tiers have been opened, so the piggy stays closed with no coins.
        if (CurrType == PiggyType.Finish)
        {
            CurrCoin = 0;
            DB.DeleteKey(KEY_PIGGY_OPEN_TIME);
            isPiggyOpen = false;
        }
        else if (CurrType == PiggyType.Null)
        {
            CurrType = PiggyType.Free;
            CurrCoin = 0;
            DB.DeleteKey(KEY_PIGGY_OPEN_TIME);
    		isPiggyOpen = true;
        }
        else if (LocalUser.Current.FinishedStageCount >= PiggyConfig[CurrType].openLevel - 1)
        {
            CurrCoin = DB.GetInt(KEY_PIGGY_COIN, 0);
            if (IsPiggyFull())
            {
                // The stored value is written by OpenTime's setter with Convert.ToString and read
                // back with Convert.ToDateTime (DB's dates), both in the invariant culture, so a
                // change of the device's language keeps it readable.
                OpenTime = DB.GetDateTime(KEY_PIGGY_OPEN_TIME, DateTime.MinValue);
                // A missing key means it just became full, so the countdown starts now. The
                // MinValue assignment above has already been written to DB through the setter.
                if (OpenTime == DateTime.MinValue)
                {
                    OpenTime = GlobalVars.TimeUtcNow;
                }
                else
                {
                    // Remaining time is timeLimit days minus the time since OpenTime. For example,
                    // timeLimit 3 with OpenTime 4 days ago gives -1 day, so the coins are cleared
                    // and a new OpenTime is stamped.
                    var countTime = new TimeSpan(PiggyConfig[CurrType].timeLimit, 0, 0, 0) - (GlobalVars.TimeUtcNow - OpenTime);
                    if (countTime.TotalDays <= 0)
                    {
                        IsClearCountDown = true;
                        CurrCoin = 0;
                        OpenTime = GlobalVars.TimeUtcNow;
                    }
                }
            }
            else
            {
                // A piggy that is not full has no countdown, so its stored start is removed.
                DB.DeleteKey(KEY_PIGGY_OPEN_TIME);
            }

            isPiggyOpen = true;
        }
        else
        {
            CurrCoin = 0;
            DB.DeleteKey(KEY_PIGGY_OPEN_TIME);
            isPiggyOpen = false;
        }
    }

    /// <summary>
    /// 加载小猪的配置
    /// </summary>
    public void LoadPiggyData()
    {
        CapsConfig.Instance.LoadPiggyConfig();
    }

    /// <summary>
    /// 将关卡收集的星星换成金币加到小猪中
    /// </summary>
    /// <param name="stars">Level Stars.</param>
    public void AddCoinToPiggy(int stars)
    {
        // Coins added are stars times the tier's per-star rate, capped at maxCoin. For example, 3
        // stars at rate 10 add 30; with 95 held and a cap of 100 it becomes 100. The "full"
        // analytics fire on every call that reaches the cap, even if it was already full.
        CurrCoin += stars * PiggyConfig[CurrType].stars;
        if(CurrCoin>=PiggyConfig[CurrType].maxCoin)
        {
            CurrCoin = PiggyConfig[CurrType].maxCoin;
                        GA_Wrapper.AddDesignEvent("Piggy:Full_stock", null);
                        UnityEngine.Analytics.AnalyticsEvent.Custom("Piggy:Full_stock");
            switch (CurrType)
            {
                case PiggyType.Free:
                                        GA_Wrapper.AddDesignEvent("Piggy:full_level0", null);
                                        UnityEngine.Analytics.AnalyticsEvent.Custom("Piggy:full_level0");
                    break;
                case PiggyType.Level1:
                                        GA_Wrapper.AddDesignEvent("Piggy:full_level1", null);
                                        UnityEngine.Analytics.AnalyticsEvent.Custom("Piggy:full_level1");
                    break;
                case PiggyType.Level2:
                                        GA_Wrapper.AddDesignEvent("Piggy:full_level2", null);
                                        UnityEngine.Analytics.AnalyticsEvent.Custom("Piggy:full_level2");
                    break;
                case PiggyType.Level3:
                                        GA_Wrapper.AddDesignEvent("Piggy:full_level3", null);
                                        UnityEngine.Analytics.AnalyticsEvent.Custom("Piggy:full_level3");
                    break;
            }
        }

        // Set after any call, including 0 stars.
        IsCoinAdd = true;
    }

    /// <summary>
    /// 将星星兑换成金币
    /// </summary>
    /// <param name="stars">Level Stars.</param>
    public int GetStarsToCoin(int stars)
    {
        // Same rate as AddCoinToPiggy, without changing any state.
        return stars * PiggyConfig[CurrType].stars;
    }

    /// <summary>
    /// 领取免费小猪
    /// </summary>
    public void OpenFreePiggy()
    {
        // Item rewards are chosen by fullness and the coins are paid before OpenPiggy runs. This
        // order matters because OpenPiggy zeroes CurrCoin.
        if (IsPiggyFull())
        {
            foreach (var item in PiggyConfig[CurrType].fullReward)
            {
                GameUserItemManager.Instance.AddItem(item.Key, item.Value);
            }
        }
        else
        {
            foreach (var item in PiggyConfig[CurrType].unFullReward)
            {
                GameUserItemManager.Instance.AddItem(item.Key, item.Value);
            }
        }

        PaymentManager.GetInstance().AddCoins(CurrCoin, true);
        OpenPiggy();
    }

    /// <summary>
    /// 领取付费小猪
    /// </summary>
    public void OpenPiggy()
    {
        GA_Wrapper.AddDesignEvent(string.Format("Piggy:Open_piggy"), null);
        UnityEngine.Analytics.AnalyticsEvent.Custom("Piggy:Open_piggy");
        // The day label is the remaining countdown truncated after adding 1. For example, 1.5 days
        // left logs 2, and no countdown logs 1.
        GA_Wrapper.AddDesignEvent(string.Format("Piggy:time:{0}",(int)(GetCountDown().TotalDays+1)), null);
        // Purchase-source events are logged only for paid tiers, attributed to the login or
        // main-screen push flags, else to the window.
        if (CurrType != PiggyType.Free)
        {
            if (PushOnFull || PushOnLogin)
            {
                if (PushOnLogin)
                {
                    GA_Wrapper.AddDesignEvent(string.Format("Piggy:Login_purchase"), null);
                    UnityEngine.Analytics.AnalyticsEvent.Custom("Piggy:Login_purchase");
                }

                if (PushOnFull)
                {
                    GA_Wrapper.AddDesignEvent(string.Format("Piggy:mainscreen_purchase"), null);
                    UnityEngine.Analytics.AnalyticsEvent.Custom("Piggy:mainscreen_purchase");
                }
            }
            else
            {
                GA_Wrapper.AddDesignEvent(string.Format("Piggy:window_purchase"), null);
                UnityEngine.Analytics.AnalyticsEvent.Custom("Piggy:window_purchase");
            }
        }


        // The tier events carry fixed price strings; they are not taken from GetPiggyPrice.
        if (IsPiggyFull())
        {
            GA_Wrapper.AddDesignEvent("Piggy:Full_open", null);                
            switch (CurrType)
            {
                case PiggyType.Free:
                                        GA_Wrapper.AddDesignEvent(string.Format("Piggy:Open_piggy_level0"), null);
                                        GA_Wrapper.AddDesignEvent(string.Format("Piggy:Full_open_level0"), null);
                                        UnityEngine.Analytics.AnalyticsEvent.Custom("Piggy:Open_piggy_level0");
                                        UnityEngine.Analytics.AnalyticsEvent.Custom("Piggy:Full_open_level0");
                    break;
                case PiggyType.Level1:
                                        GA_Wrapper.AddDesignEvent(string.Format("Piggy:Open_piggy_level1"), null);
                                        GA_Wrapper.AddDesignEvent(string.Format("Piggy:purchase:5.99"), null);
                                        GA_Wrapper.AddDesignEvent(string.Format("Piggy:purchase_level1:5.99"), null);
                                        UnityEngine.Analytics.AnalyticsEvent.Custom("Piggy:Open_piggy_level1");
                                        UnityEngine.Analytics.AnalyticsEvent.Custom("Piggy:purchase:5.99");
                                        UnityEngine.Analytics.AnalyticsEvent.Custom("Piggy:purchase_level1:5.99");
                    break;
                case PiggyType.Level2:
                                        GA_Wrapper.AddDesignEvent(string.Format("Piggy:Open_piggy_level2"), null);
                                        GA_Wrapper.AddDesignEvent(string.Format("Piggy:purchase:14.99"), null);
                                        GA_Wrapper.AddDesignEvent(string.Format("Piggy:purchase_level2:14.99"), null);
                                        UnityEngine.Analytics.AnalyticsEvent.Custom("Piggy:Open_piggy_level2");
                                        UnityEngine.Analytics.AnalyticsEvent.Custom("Piggy:purchase:14.99");
                                        UnityEngine.Analytics.AnalyticsEvent.Custom("Piggy:purchase_level2:14.99");
                    break;
                case PiggyType.Level3:
                                        GA_Wrapper.AddDesignEvent(string.Format("Piggy:Open_piggy_level3"), null);
                                        GA_Wrapper.AddDesignEvent(string.Format("Piggy:purchase:49.99"), null);
                                        GA_Wrapper.AddDesignEvent(string.Format("Piggy:purchase_level3:49.99"), null);
                                        UnityEngine.Analytics.AnalyticsEvent.Custom("Piggy:Open_piggy_level3");
                                        UnityEngine.Analytics.AnalyticsEvent.Custom("Piggy:purchase:49.99");
                                        UnityEngine.Analytics.AnalyticsEvent.Custom("Piggy:purchase_level3:49.99");
                    break;
            }
        }
        else
        {
            GA_Wrapper.AddDesignEvent("Piggy:Not_full_open", null);                
            switch (CurrType)
            {
                case PiggyType.Free:
                                        GA_Wrapper.AddDesignEvent(string.Format("Piggy:Open_piggy_level0"), null);
                                        GA_Wrapper.AddDesignEvent(string.Format("Piggy:Not_full_open_level0"), null);
                                        UnityEngine.Analytics.AnalyticsEvent.Custom("Piggy:Open_piggy_level0");
                                        UnityEngine.Analytics.AnalyticsEvent.Custom("Piggy:Not_full_open_level0");
                    break;
                case PiggyType.Level1:
                                        GA_Wrapper.AddDesignEvent(string.Format("Piggy:Open_piggy_level1"), null);
                                        GA_Wrapper.AddDesignEvent(string.Format("Piggy:purchase:5.99"), null);
                                        GA_Wrapper.AddDesignEvent(string.Format("Piggy:purchase_level1:5.99"), null);
                                        UnityEngine.Analytics.AnalyticsEvent.Custom("Piggy:Open_piggy_level1");
                                        UnityEngine.Analytics.AnalyticsEvent.Custom("Piggy:purchase:5.99");
                                        UnityEngine.Analytics.AnalyticsEvent.Custom("Piggy:purchase_level1:5.99");
                    break;
                case PiggyType.Level2:
                                        GA_Wrapper.AddDesignEvent(string.Format("Piggy:Open_piggy_level2"), null);
                                        GA_Wrapper.AddDesignEvent(string.Format("Piggy:purchase:14.99"), null);
                                        GA_Wrapper.AddDesignEvent(string.Format("Piggy:purchase_level2:14.99"), null);
                                        UnityEngine.Analytics.AnalyticsEvent.Custom("Piggy:Open_piggy_level2");
                                        UnityEngine.Analytics.AnalyticsEvent.Custom("Piggy:purchase:14.99");
                                        UnityEngine.Analytics.AnalyticsEvent.Custom("Piggy:purchase_level2:14.99");
                    break;
                case PiggyType.Level3:
                                        GA_Wrapper.AddDesignEvent(string.Format("Piggy:Open_piggy_level3"), null);
                                        GA_Wrapper.AddDesignEvent(string.Format("Piggy:purchase:49.99"), null);
                                        GA_Wrapper.AddDesignEvent(string.Format("Piggy:purchase_level3:49.99"), null);
                                        UnityEngine.Analytics.AnalyticsEvent.Custom("Piggy:Open_piggy_level3");
                                        UnityEngine.Analytics.AnalyticsEvent.Custom("Piggy:purchase:49.99");
                                        UnityEngine.Analytics.AnalyticsEvent.Custom("Piggy:purchase_level3:49.99");
                    break;
            }
        }

        // Resets for the next tier: coins, countdown, flags and the reset counter are cleared, and
        // the type moves to the next enum value. IsCanOpenPiggy then re-evaluates with the new
        // tier's openLevel and the coins that were just zeroed. IsClearCountDown is left as it is.
        CurrCoin = 0;
        DB.DeleteKey(KEY_PIGGY_OPEN_TIME);
        CurrType += 1;
        AlreadyMinCoin = false;
        PiggyResetTimes = 0;
        PushOnFull = false;
        PushOnLogin = false;

        IsCanOpenPiggy();
    }

    /// <summary>
    /// 拍碎小猪后的数值重置
    /// </summary>
    public void ClearPiggy()
    {
        // A smashed piggy keeps its tier. Only the coins, countdown and level count reset, and the
        // smash count rises by one.
        PiggyResetTimes += 1;
        CurrCoin = 0;
        DB.DeleteKey(KEY_PIGGY_OPEN_TIME);
        FinishLevelTimes = 0;
        AlreadyMinCoin = false;
    }

    /// <summary>
    /// 返回显示的金额度数
    /// </summary>
    /// <returns>The coin text.</returns>
    public string GetCoinText()
    {
        string result = string.Empty;
        // Shows the number below the cap and the localized "full" text at or above it.
        if(CurrCoin < PiggyConfig[CurrType].maxCoin)
        {
            result = CurrCoin.ToString();
        }
        else
        {
            result = Localization.Get("Piggy_CoinFull");
        }
            
        return result;
    }

    /// <summary>
    /// 获取当前金币的滑动度数
    /// </summary>
    /// <returns></returns>
    public float GetCoinSlider()
    {
        // The float casts avoid integer division. For example, 50 of 200 gives 0.25, where integer
        // division would give 0.
        return (float)CurrCoin / (float)PiggyConfig[CurrType].maxCoin;
    }

    /// <summary>
    /// 返回可开启小猪的滑动度数
    /// </summary>
    /// <returns>The can open slider.</returns>
    public float GetCanOpenSlider()
    {
        // Position of the minimum-open mark on the same 0 to 1 scale as GetCoinSlider.
        return (float)PiggyConfig[CurrType].minOpenCoin / (float)PiggyConfig[CurrType].maxCoin;
    }

    /// <summary>
    /// 返回当前小猪类型所能存放的最大金额
    /// </summary>
    /// <returns>The max coin.</returns>
    public int GetMaxCoin()
    {
        return PiggyConfig[CurrType].maxCoin;
    }

    /// <summary>
    /// 返回当前小猪类型所能开启的最小金额
    /// </summary>
    /// <returns>The min open coin.</returns>
    public int GetMinOpenCoin()
    {
        return PiggyConfig[CurrType].minOpenCoin;
    }

    /// <summary>
    /// 返回当前小猪类型价格
    /// </summary>
    /// <returns>The piggy price.</returns>
    public float GetPiggyPrice()
    {
        return PiggyConfig[CurrType].price;
    }

    /// <summary>
    /// 当前存储金额是否能开启小猪
    /// </summary>
    /// <returns><c>true</c>, if can open was ised, <c>false</c> otherwise.</returns>
    public bool IsCanOpen()
    {
        return CurrCoin >= PiggyConfig[CurrType].minOpenCoin;
    }

    /// <summary>
    /// 当前小猪是否存满
    /// </summary>
    /// <returns><c>true</c>, if full was ised, <c>false</c> otherwise.</returns>
    public bool IsPiggyFull()
    {
        return CurrCoin >= PiggyConfig[CurrType].maxCoin;
    }

    /// <summary>
    /// 返回小猪倒计时
    /// </summary>
    /// <returns>The count down.</returns>
    public TimeSpan GetCountDown()
    {
        // Returns zero when the piggy is not full or IsClearCountDown is set.
        if (!IsPiggyFull() || IsClearCountDown)
        {
            return TimeSpan.Zero;
        }

        // Reads the singleton's OpenTime. For example, timeLimit 2 with OpenTime 12 hours ago
        // leaves 1.5 days; a negative result is clamped to zero below.
        var countTime = new TimeSpan(PiggyConfig[CurrType].timeLimit,0,0,0)-(GlobalVars.TimeUtcNow-Instance.OpenTime);
        if (countTime.CompareTo(TimeSpan.Zero) <= 0)
        {
            return TimeSpan.Zero;
        }

        return countTime;
    }

    /// <summary>
    /// 获取当前小猪的奖励清单
    /// </summary>
    /// <returns>The reward item.</returns>
    public Dictionary<PurchasedItem, int> GetRewardItem()
    {
        // Same fullness choice as OpenFreePiggy and GetPiggyRewards.
        if (IsPiggyFull())
        {
            return PiggyConfig[CurrType].fullReward;
        }

        return PiggyConfig[CurrType].unFullReward;
    }

    /// <summary>
    /// 获取可开启小猪奖励清单
    /// </summary>
    /// <returns>The can open reward item.</returns>
    public Dictionary<PurchasedItem, int> GetCanOpenRewardItem(){        return PiggyConfig[CurrType].unFullReward;    }

    /// <summary>
    /// 返回文字转的图片个数
    /// </summary>
    /// <returns>The rewards count.</returns>
    public int GetRewardsCount()
    {
        // Counts the full-reward entries even when the piggy is not full.
        return PiggyConfig[CurrType].fullReward.Count;
    }

    /// <summary>
    /// 获取指定关数是否能开启小猪
    /// </summary>
    /// <returns><c>true</c>, if open state was gotten, <c>false</c> otherwise.</returns>
    /// <param name="level">Level.</param>
    public bool GetOpenState(int level)
    {
        // Returns true only for paid tiers (after Free, before Finish), when level equals
        // openLevel - 1 and no countdown is stored. The early returns leave ThisLevelCanOpen
        // unchanged.
        if (!GameEnviroment.Instance.OpenPiggy)
        {
            return false;
        }

        if (CurrType <= PiggyType.Free || CurrType >= PiggyType.Finish)
        {
            return false;
        }

        ThisLevelCanOpen = false;

        if (level == PiggyConfig[CurrType].openLevel - 1)
        {
            // The read value goes through the setter, so a missing key is written back as
            // MinValue.
            OpenTime = DB.GetDateTime(KEY_PIGGY_OPEN_TIME, DateTime.MinValue);
            if (OpenTime == DateTime.MinValue)
            {
                ThisLevelCanOpen = true;
            }
        }

        return ThisLevelCanOpen;
    }

    /// <summary>
    /// 为领取小猪奖励界面生成奖励
    /// </summary>
    /// <returns>The content.</returns>
    public GameRewards GetPiggyRewards()
    {
        // Gold comes first, then the items for the current fullness. Build this before opening,
        // since opening zeroes the coins.
        GameRewards rewards = new GameRewards();
        rewards.Items.Add(new GameRewards.RewardValue { Type = GameRewardType.Gold, Value = CurrCoin });
        if (IsPiggyFull())
        {
            foreach (var item in PiggyConfig[CurrType].fullReward)
            {
                rewards.Items.Add(new GameRewards.RewardValue { Type = GameRewardType.Item, ItemId = item.Key, Value = item.Value });
            }
        }
        else
        {
            foreach (var item in PiggyConfig[CurrType].unFullReward)
            {
                rewards.Items.Add(new GameRewards.RewardValue { Type = GameRewardType.Item, ItemId = item.Key, Value = item.Value });
            }
        }

        return rewards;
    }

    /// <summary>
    /// 登陆时弹出小猪推送
    /// </summary>
    public void PushPiggyMessage()
    {
        // Marking PushOnLogin makes OpenPiggy count a paid open as a login-push purchase.
        // OpenPiggy clears it afterwards.
        MapPopManager.SetPopWindowInMap(UIWindowManager.Singleton.GetUIWindow<UIPiggyPush>(), 5);
        PushOnLogin = true;
    }
}

/// <summary>
/// Settings for one tier, keyed by PiggyType in PiggyConfig.
/// </summary>
public class PiggyData
{
    public int id;
    /// <summary>
    /// The threshold compared as openLevel - 1 against finished stage counts and level numbers.
    /// </summary>
    public int openLevel;
    public int minOpenCoin;
    public int maxCoin;
    /// <summary>
    /// Coins granted per level star.
    /// </summary>
    public int stars;
    public float price;
    /// <summary>
    /// Countdown length in whole days once the piggy is full.
    /// </summary>
    public int timeLimit;
    public Dictionary<PurchasedItem,int> unFullReward;
    public Dictionary<PurchasedItem,int> fullReward;
}
