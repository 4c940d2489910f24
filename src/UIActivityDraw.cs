/*
 * Runs a twelve-sector lucky-draw wheel window where the player spends draw tickets, coins or a
 * rewarded video to spin, then either collects the landed reward or sells it for gold. A draw
 * picks its sector index first (random, scripted for early coin draws, or from ticket/video
 * rolls), StartDraw turns that index into a landing angle and a two-phase motion plan, and
 * OnUpdate plays that plan frame by frame until ShowReward opens the result panel. OnGet and
 * OnSell pay out through a fly-to-HUD animation whose callback re-enables the buttons that
 * StartDraw disabled. A shared 1-or-3 multiple scales costs, shown counts and payouts, and
 * persisted counters track coin draws, total draws and free draws. The video draw is gated by a
 * one-hour countdown stored under KEY_LUCKY_DRAW.
 */
using UnityEngine;
using System.Collections.Generic;
using GameAnalyticsSDK;
using GameAnalyticsSDK.Wrapper;
using System;

public class UIActivityDraw : UIWindow
{
    /// <summary>
    /// Used both as the DB key holding the last video-draw time in ticks and as the
    /// CountDownManager key, so the static helpers below and the instance code read the same timer.
    /// </summary>
    public const string KEY_LUCKY_DRAW = "LuckyDrawCountDown";
    /// <summary>
    /// Ad placement ids passed to the rewarded-video and interstitial calls; they start empty and
    /// are assigned from outside this class.
    /// </summary>
    public static string freeSpin = string.Empty;
    public static string spinReward = string.Empty;
    public static string enterSpin = string.Empty;

    //--------------------
    private List<UILabel> m_itemNums = new List<UILabel>();
    private Transform m_wheel;
    private Transform m_rewardTrans;
    private UIButton m_getBtn;
    private UIButton m_sellBtn;
    private Animation m_bgAnim;
    private GameObject m_effectObj;
    //------------------------
    private Transform m_drawTrans;
    private UILabel m_itemNum;
    private UIButton m_drawBtn;
    private UIButton m_cancleBtn;
    private UIButton m_watchVideoBtn;
    private NumberDrawer m_watchVideoNum;
    private UIButton m_draw1;
    private UIButton m_draw3;
    private Transform m_drawByItem;
    private Transform m_drawByCoin;
    //------------------------
    private Transform m_sellTrans;
    private UILabel m_worth;

    private UILabel m_watchVideoHint;
    private UILabel m_drawCoin;
    private UILabel m_countDown;
    //-------------
    private ActivityManager.ActivityLuckyDrawReward m_randReward;
    /// <summary>
    /// Cooldown in seconds between video draws; used both with TimeSpan.TicksPerSecond and as the
    /// CountDownManager duration.
    /// </summary>
    private const int WatchVideoTime = 3600;
    /// <summary>
    /// While true, OnUpdate keeps polling the countdown each frame; cleared once the countdown runs
    /// out and set again after each video draw.
    /// </summary>
    private bool m_isRefreshWatchVideoHint = true;
    //----------------------
    private bool m_isRotating = false;
    private float m_beginAccelerateTime;
    private float m_curTime;
    private float m_curSpeed;
    private float m_curRotate;
    private float m_accelerateRotate;
    private float m_endRotate;
    private float m_endTime;
    private int m_rewardIndex;
    private float a;
    private float startSpeed;
    /// <summary>
    /// Either 1 or 3, set by OnDraw1/OnDraw3; scales ticket and coin cost, sector counts, sell
    /// value and payout.
    /// </summary>
    private int m_drawMultipleTime = 1;
    /// <summary>
    /// Persisted running total of spins weighted by the multiple; StartDraw reads it to choose the
    /// deceleration value.
    /// </summary>
    private int m_drawTotalCount;
    private bool m_luckyDraw;
    private float m_lastShowFullScreenAdTime;

    public override void OnCreate()
    {
        base.OnCreate();

        // Loaded once per window creation, so a config change needs the window to be recreated.
        startSpeed = CustomConfig.LukyDrawStartSpeed;
        m_drawTotalCount = DB.GetInt("LukyDrawWithTotalCount");

        m_wheel = GetChildComponent<Transform>("Wheel");
        m_rewardTrans = GetChildComponent<Transform>("RewardTrans");
        m_getBtn = GetChildComponent<UIButton>("GetBtn");
        m_sellBtn = GetChildComponent<UIButton>("SellBtn");
        m_bgAnim = GetChildComponent<Animation>("BG");
        m_drawTrans = GetChildComponent<Transform>("DrawTrans");
        m_cancleBtn = GetChildComponent<UIButton>("CancelBtn");

        m_drawBtn = m_drawTrans.FindChild<UIButton>("DrawBtn");
        m_itemNum = GetChildComponent<UILabel>("ItemNum");
        m_watchVideoBtn = m_drawTrans.FindComponent<UIButton>("WatchBtn");
        m_drawByItem = m_drawBtn.transform.Find("ByItem");
        m_drawByCoin = m_drawBtn.transform.Find("ByCoin");
        //---------------
        m_sellTrans = m_rewardTrans.Find("Sell");
        m_worth = m_rewardTrans.FindChild<UILabel>("Sell/WorthGold");

        m_drawCoin = m_drawByCoin.FindChild<UILabel>("DrawCoin");

        m_draw1 = m_drawTrans.FindChild<UIButton>("Draw1Btn");
        m_draw3 = m_drawTrans.FindChild<UIButton>("Draw3Btn");
        //==================ActivityCountDown
        m_countDown = GetChildComponent<UILabel>("CountDown");

        // Button names here must match the child objects found above; each handler reads the
        // shared multiple at click time.
        AddChildComponentMouseClick("GetBtn", OnGet);
        AddChildComponentMouseClick("SellBtn", OnSell);
        AddChildComponentMouseClick("DrawBtn", OnDraw);
        AddChildComponentMouseClick("WatchBtn", OnWatchVideo);
        AddChildComponentMouseClick("Draw1Btn", OnDraw1);
        AddChildComponentMouseClick("Draw3Btn", OnDraw3);
        AddChildComponentMouseClick("CancelBtn", () =>
        {
            LoginState.Instance.ClosePopUpWindow(true, false);
        });

        List<ActivityManager.ActivityLuckyDrawReward> rewardDatas = ActivityManager.Singleton.GetLuckyDrawRewardData();
        Transform fan = m_wheel.Find("Fan");

        // Builds all twelve sectors from the single "Fan" template: sector 0 reuses it and the
        // rest are clones under the same parent, each turned 30 degrees further starting at 180
        // (sector 3 sits at 270).
        for (int i = 0; i < 12; i++)
        {
            Transform itemTrans = fan;
            if (i != 0)
            {
                GameObject itemObj = Instantiate(fan.gameObject);
                itemObj.transform.parent = fan.parent;
                itemObj.transform.localPosition = Vector3.zero;
                itemObj.transform.localScale = Vector3.one;
                itemTrans = itemObj.transform;
            }
            itemTrans.localRotation = Quaternion.Euler(new Vector3(0, 0, 180 + 30 * i));

            UISprite bg = itemTrans.FindChild<UISprite>("BG");
            // Gold-board rewards get their own background; the rest alternate two backgrounds by
            // even/odd index.
            if (rewardDatas[i].isGoldBoard)
            {
                bg.spriteName = "ActivityFan3";
            }
            else
            {
                bg.spriteName = i % 2 == 0 ? "ActivityFan1" : "ActivityFan2";
            }
            Transform trans = itemTrans.Find("Item");
            // Sectors with no matching reward entry hide their item, but their Count label is
            // still added so m_itemNums keeps twelve entries.
            if (i < rewardDatas.Count)
            {
                trans.gameObject.SetActive(true);
                RefreshItem(trans, rewardDatas[i]);
            }
            else
            {
                trans.gameObject.SetActive(false);
            }
            m_itemNums.Add(trans.FindChild<UILabel>("Count"));
        }
    }

    /// <summary>
    /// Fills one reward slot (wheel sector or result panel) with icon, name, amount and time-limit
    /// badge from the first reward item only.
    /// </summary>
    private void RefreshItem(Transform trans, ActivityManager.ActivityLuckyDrawReward reward)
    {
        UISprite icon = trans.FindChild<UISprite>("Icon");
        UILabel name = trans.FindChild<UILabel>("ItemName");
        RefreshIcon(icon, name, reward);

        UILabel count = trans.FindChild<UILabel>("Count");

        Transform timeLimit = trans.Find("LimitTimeImg");
        if (reward.rewards != null && reward.rewards.Items.Count > 0)
        {
            // Gift rewards hide the amount; for example a value of 50 at multiple 3 shows "150".
            count.gameObject.SetActive(reward.rewards.Items[0].Type != GameRewardType.Gift);
            timeLimit.gameObject.SetActive(reward.rewards.Items[0].TimeLimit > 0);

            count.text = (reward.rewards.Items[0].Value * m_drawMultipleTime).ToString();
        }
        else
        {
            count.gameObject.SetActive(false);
            timeLimit.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Only Gold, PetPoint and Item types set a sprite and name; any other type leaves whatever the
    /// sprite and label showed before, and name may be null to update just the icon.
    /// </summary>
    private void RefreshIcon(UISprite icon, UILabel name, ActivityManager.ActivityLuckyDrawReward reward)
    {
        GameRewards.RewardValue item = reward.rewards.Items[0];

        if (item.Type == GameRewardType.Gold)
        {
            icon.spriteName = "BoxGold";

            if (name != null)
            {
                name.text = Localization.Get("GoldStore");
            }
        }

        if (item.Type == GameRewardType.PetPoint)
        {
            icon.spriteName = "BoxPetPoint";

            if (name != null)
            {
                name.text = Localization.Get("PetPoint");
            }
        }

        if (item.Type == GameRewardType.Item)
        {
            // Item sprites are named after the item id's enum name, and localization keys use its
            // integer value.
            icon.spriteName = item.ItemId.ToString();

            if (name != null)
            {
                name.text = Localization.Get("ItemName" + (int)item.ItemId);
            }
        }
    }

    /// <summary>
    /// Each opening hides any old result, rechecks the activity dates and resets to a single draw,
    /// which also refreshes costs and counts.
    /// </summary>
    public override void OnShow()
    {
        base.OnShow();
        m_rewardTrans.gameObject.SetActive(false);

        ActivityManager.Singleton.CheckLuckyDrawActivityDate();
        RefreshDrawTrans();
        OnDraw1();

        RefreshDrawTimes();

        // The entry interstitial is only tried on the JellyJam skin without remove-ads, and the
        // analytics event is sent only if the ad call reports it was shown.
        if (GameEnviroment.Instance.CurSkin == SkinName.JellyJam)
        {
            if (!GlobalVars.Ads.HasBuyRemoveAds)
            {
                if (GlobalVars.Ads.ShowInsertAD(true, enterSpin) && GameEnviroment.Instance.EnableGA)
                {
                    GA_Wrapper.AddDesignEvent("Ads:GambOnShow", null);
                    UnityEngine.Analytics.AnalyticsEvent.Custom("Ads:GambOnShow", null);
                }
            }
        }
    }

    public override void OnShowEffectPlayOver()
    {
        base.OnShowEffectPlayOver();
    }

    /// <summary>
    /// Plans a spin that lands on rewardIndex: a constant-speed phase followed by a phase governed
    /// by a, sized so the two add up to m_endRotate.
    /// </summary>
    private void StartDraw(int rewardIndex)
    {
        // Each earlier spin lowers the acceleration by 30, capped at 300 after ten spins, so
        // later spins slow down harder; the landing angle is unchanged because the phase split is
        // recomputed below.
        if (m_drawTotalCount <= 10)
        {
            a = CustomConfig.LuckyDrawAccelerate - m_drawTotalCount * 30;
        }
        else
        {
            a = CustomConfig.LuckyDrawAccelerate - 300;
        }

        m_curTime = 0;
        m_curSpeed = startSpeed;
        m_curRotate = 0;
        m_isRotating = true;
        m_rewardIndex = rewardIndex;
        // Landing angle is three turns minus the sector's offset; index 0 gives 1080 - 360 = 720
        // and index 3 gives 1080 - 270 = 810.
        m_endRotate = 360 * 3 - (12 - m_rewardIndex) * 30;

        // The second phase lasts until speed reaches zero when a is negative. Example: startSpeed
        // 600 and a -300 give 2 s and 1200 - 600 = 600 degrees; for index 0 the first phase covers
        // 720 - 600 = 120 degrees in 0.2 s, so m_endTime is 2.2 s.
        float accelerateTime = Mathf.Abs(startSpeed / a);
        float forwardRotate = startSpeed * accelerateTime + a * accelerateTime * accelerateTime / 2f;
        m_accelerateRotate = m_endRotate - forwardRotate;
        m_beginAccelerateTime = m_accelerateRotate / startSpeed;

        m_endTime = accelerateTime + m_beginAccelerateTime;

        // Must run before the buttons are disabled, because RefreshDrawTrans re-enables the draw
        // button and may re-enable the video button.
        RefreshDrawTrans();
        m_drawBtn.isEnabled = false;
        m_cancleBtn.isEnabled = false;

        m_draw1.isEnabled = false;
        m_draw3.isEnabled = false;

        m_watchVideoBtn.isEnabled = false;

        // Restarted from frame 0 after RefreshDrawTrans, which stops this same animation.
        m_bgAnim["lucklightrotate"].time = 0;
        m_bgAnim.Sample();
        m_bgAnim.Play("lucklightrotate");

        // Incremented after a is computed, so this spin's own count only affects the next spin; a
        // triple draw adds 3.
        m_drawTotalCount += m_drawMultipleTime;
        DB.SetInt("LukyDrawWithTotalCount", m_drawTotalCount);
    }

    public override void OnHide()
    {
        base.OnHide();
        // Clearing the flag stops OnUpdate from moving the wheel or calling ShowReward while
        // hidden.
        m_isRotating = false;

        if (m_effectObj != null)
        {
            m_effectObj.gameObject.SetActive(false);
        }
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        // Phase checks run in order: finished, in the second phase, crossing into it this frame,
        // or still at constant speed.
        if (m_isRotating)
        {
            if (m_curTime > m_endTime)
            {
                m_isRotating = false;
                ShowReward();
                // Snaps to the exact landing angle so frame-time rounding never leaves the wheel
                // between sectors.
                m_curRotate = m_endRotate;
            }
            else if (m_curTime > m_beginAccelerateTime)
            {
                // Evaluates the motion formula at the end of this frame, giving position from
                // elapsed time rather than summing steps, so the wheel cannot drift.
                float accelerateTime = m_curTime + Time.deltaTime - m_beginAccelerateTime;
                float curRotate = startSpeed * accelerateTime + a * accelerateTime * accelerateTime / 2f;
                m_curRotate = m_accelerateRotate + curRotate;
            }
            else if (m_curTime + Time.deltaTime > m_beginAccelerateTime)
            {
                // The crossing frame snaps to the phase boundary so the second phase starts from
                // exactly m_accelerateRotate.
                m_curRotate = m_accelerateRotate;
            }
            else
            {
                m_curRotate += m_curSpeed * Time.deltaTime;
            }

            m_curTime += Time.deltaTime;
            // Negated because sectors were laid out with positive angles; turning the wheel by
            // -m_endRotate brings the chosen sector to a fixed place.
            m_wheel.localRotation = Quaternion.Euler(new Vector3(0, 0, -m_curRotate));
        }
        // Runs every frame, spinning or not, so the countdown label stays live.
        RefreshWatchVideoCountDown();
    }

    private void ShowReward()
    {
        m_rewardTrans.gameObject.SetActive(true);

        // Uses the same index that set the landing angle, so the panel shows the sector the wheel
        // stopped on.
        m_randReward = ActivityManager.Singleton.GetLuckyDrawRewardData()[m_rewardIndex];
        Transform itemTrans = m_rewardTrans.Find("Item");
        RefreshItem(itemTrans, m_randReward);

        m_bgAnim["lucklightcelebrate"].time = 0;
        m_bgAnim.Sample();
        m_bgAnim.Play("lucklightcelebrate");

        GameRewards.RewardValue item = m_randReward.rewards.Items[0];
        // && binds tighter than ||: celebrate for gold above 30, or for any other reward whose
        // sell price is above 15.
        if (item.Type == GameRewardType.Gold && item.Value > 30 || item.Type != GameRewardType.Gold && m_randReward.sellPrice > 15)
        {
            RewardEffect();
            m_luckyDraw = true;
        }
        //--------------------SELL
        m_worth.text = (m_randReward.sellPrice * m_drawMultipleTime).ToString();
        // Gold and draw tickets cannot be sold, so both the value text and the sell button are
        // hidden.
        if (item.Type == GameRewardType.Gold || item.ItemId == PurchasedItem.ItemDrawChance)
        {
            m_sellTrans.gameObject.SetActive(false);
            m_sellBtn.gameObject.SetActive(false);
        }
        else
        {
            m_sellTrans.gameObject.SetActive(true);
            m_sellBtn.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Loads the celebration effect once under the window root; later calls deactivate and
    /// reactivate it so it goes through activation again.
    /// </summary>
    private void RewardEffect()
    {
        if (m_effectObj == null)
        {
            UnityEngine.Object obj = Resources.Load("Effects/luckywheelcelebrate");
            m_effectObj = Instantiate(obj) as GameObject;
            m_effectObj.transform.parent = mUIObject.transform;
            m_effectObj.transform.localScale = Vector3.one;
            m_effectObj.transform.localPosition = Vector3.zero;
            m_effectObj.gameObject.SetActive(true);
        }
        else
        {
            m_effectObj.gameObject.SetActive(false);
            m_effectObj.gameObject.SetActive(true);
        }
    }

    private void OnGet()
    {
        // Both buttons stay disabled until the fly animation callback, so the reward cannot be
        // claimed or sold twice.
        m_getBtn.isEnabled = false;
        m_sellBtn.isEnabled = false;

        GameRewards rewards = new GameRewards(m_randReward.rewards);
        GameRewards.RewardValue item = rewards.Items[0];
        // The first item is scaled by the multiple before logging; only the first item is scaled.
        item.Value *= m_drawMultipleTime;
        if (item.Type == GameRewardType.Gold)
        {
            if (GameEnviroment.Instance.EnableGA)
            {
                GA_Wrapper.AddDesignEvent("Gamb:GetCion", item.Value, null);
                GA_Wrapper.AddResourceEvent(GAResourceFlowType.Source, "Coins", item.Value, "Gamb", "WinCoins", null);
            }
            TDGAVirtualCurrency.OnReward(item.Value, "GambWin");
        }
        else
        {
            if (item.Type == GameRewardType.Item)
            {
                if (GameEnviroment.Instance.EnableGA)
                {
                    // Item resource events use the item id with underscores removed.
                    GA_Wrapper.AddResourceEvent(GAResourceFlowType.Source, item.ItemId.ToString().Replace("_", string.Empty), item.Value, "Gamb", "Rewards", null);
                }
            }
        }
        // After the 0.6 s fly animation the panel closes, draw buttons refresh and, without
        // remove-ads, a reward interstitial is tried.
        HudManager.Instance.PlayFlyRewards(rewards, m_rewardTrans.Find("Item/Icon"), () =>
        {
            m_getBtn.isEnabled = true;
            m_sellBtn.isEnabled = true;
            m_rewardTrans.gameObject.SetActive(false);
            RefreshDrawTrans();

            if (!GlobalVars.Ads.HasBuyRemoveAds)
            {
                if (GlobalVars.Ads.ShowInsertAD(false, spinReward) && GameEnviroment.Instance.EnableGA)
                {
                    GA_Wrapper.AddDesignEvent("Ads:GambPop", null);
                    UnityEngine.Analytics.AnalyticsEvent.Custom("Ads:GambPop", null);
                }
                m_lastShowFullScreenAdTime = Timer.GetSysTimeSinceStartUp();
            }
            m_luckyDraw = false;
            m_cancleBtn.isEnabled = true;

            // On JellyJam the 1x/3x buttons stay disabled after collecting, while OnSell
            // re-enables them on every skin.
            if (GameEnviroment.Instance.CurSkin != SkinName.JellyJam)
            {
                m_draw1.isEnabled = true;
                m_draw3.isEnabled = true;
                RefreshDrawTimes();
            }
        }, 0.6f);
    }

    void OnSell()
    {
        m_getBtn.isEnabled = false;
        m_sellBtn.isEnabled = false;

        GameRewards rewards = new GameRewards();
        GameRewards.RewardValue item = new GameRewards.RewardValue();
        item.Type = GameRewardType.Gold;
        // Selling pays gold equal to the sell price times the multiple, in place of the item.
        item.Value = m_randReward.sellPrice * m_drawMultipleTime;
        rewards.Items.Add(item);
        if (GameEnviroment.Instance.EnableGA)
        {
            GA_Wrapper.AddDesignEvent("Gamb:SellItem", m_randReward.sellPrice, null);
            GA_Wrapper.AddResourceEvent(GAResourceFlowType.Source, "Coins", m_randReward.sellPrice, "Gamb", "SellGambItem", null);
        }
        TDGAVirtualCurrency.OnReward(m_randReward.sellPrice, "GambSell");
        HudManager.Instance.PlayFlyRewards(rewards, m_rewardTrans.Find("Item/Icon"), () =>
        {
            m_getBtn.isEnabled = true;
            m_sellBtn.isEnabled = true;
            m_draw1.isEnabled = true;
            m_draw3.isEnabled = true;
            m_rewardTrans.gameObject.SetActive(false);
            RefreshDrawTrans();

            m_cancleBtn.isEnabled = true;
            RefreshDrawTimes();
        }, 0.6f);
    }

    /// <summary>
    /// Tries tickets first and falls back to coins; if coins also fail, the coin store opens and no
    /// spin starts.
    /// </summary>
    void OnDraw()
    {
        GameUserItemManager.ItemEvent = "Spin";

        if (GameUserItemManager.Instance.UseItem(PurchasedItem.ItemDrawChance, m_drawMultipleTime))
        {
            if (GameEnviroment.Instance.EnableGA)
            {
                // With free tickets left, one draw counts as one free ticket plus multiple - 1
                // paid; e.g. multiple 3 and free count 2 logs 1 free and 2 paid and leaves 1.
                int freeCount = DB.GetInt("LuckyDrawItemFreeCount");
                if (freeCount > 0)
                {
                    DB.SetInt("LuckyDrawItemFreeCount", freeCount - 1);
                    GA_Wrapper.AddDesignEvent("Gamb:StartWithFreeTicket", 1f, null);
                    if (m_drawMultipleTime > 1)
                    {
                        GA_Wrapper.AddDesignEvent("Gamb:StartWithTicket", m_drawMultipleTime - 1, null);
                    }
                }
                else
                {
                    GA_Wrapper.AddDesignEvent("Gamb:StartWithTicket", m_drawMultipleTime, null);
                }
            }

            StartDraw(ActivityManager.Singleton.LuckyDrawRandCooky());
            //=========================free count
            SaveFreeDrawCount();
        }
        else
        {
            if (PaymentManager.GetInstance().ConsumeCoins(CustomConfig.DrawCoin * m_drawMultipleTime))
            {
                if (GameEnviroment.Instance.EnableGA)
                {
                    // Milestone logging gets sparser as the count grows: every draw below 10,
                    // every 10th up to 99, every 100th up to 999, then every 1000th. Because
                    // triples add 3, a count can skip a milestone, as in 9 to 12.
                    if (LocalUser.Current.LukyDrawWithGoldCount >= 1000)
                    {
                        if (LocalUser.Current.LukyDrawWithGoldCount % 1000 == 0)
                        {
                            GA_Wrapper.AddDesignEvent("Gamb:CoinStartCount:" + LocalUser.Current.LukyDrawWithGoldCount, m_drawMultipleTime, null);
                        }
                    }
                    else if (LocalUser.Current.LukyDrawWithGoldCount >= 100)
                    {
                        if (LocalUser.Current.LukyDrawWithGoldCount % 100 == 0)
                        {
                            GA_Wrapper.AddDesignEvent("Gamb:CoinStartCount:" + LocalUser.Current.LukyDrawWithGoldCount, m_drawMultipleTime, null);
                        }
                    }
                    else if (LocalUser.Current.LukyDrawWithGoldCount >= 10)
                    {
                        if (LocalUser.Current.LukyDrawWithGoldCount % 10 == 0)
                        {
                            GA_Wrapper.AddDesignEvent("Gamb:CoinStartCount:" + LocalUser.Current.LukyDrawWithGoldCount, m_drawMultipleTime, null);
                        }
                    }
                    else
                    {
                        GA_Wrapper.AddDesignEvent("Gamb:CoinStartCount:" + LocalUser.Current.LukyDrawWithGoldCount, m_drawMultipleTime, null);
                    }
                    if (m_drawMultipleTime == 1)
                    {
                        GA_Wrapper.AddDesignEvent("Gamb:CoinDraw1Start", m_drawMultipleTime, null);
                    }
                    else
                    {
                        GA_Wrapper.AddDesignEvent("Gamb:CoinDraw3Start", m_drawMultipleTime, null);
                    }
                    GA_Wrapper.AddResourceEvent(GAResourceFlowType.Sink, "Coins", CustomConfig.DrawCoin * m_drawMultipleTime, "Gamb", "Draw", null);
                }

                TDGAItem.OnPurchase("ItemDrawChance", m_drawMultipleTime, CustomConfig.DrawCoin * m_drawMultipleTime);
                TDGAItem.OnUse("ItemDrawChance", m_drawMultipleTime);
                //============use time or draw count as reward
                int[] secReward = ActivityManager.Singleton.LuckyDrawRandSec[0].sec;
                if (LocalUser.Current.LukyDrawWithGoldCount < secReward.Length)
                {
                    StartDraw(secReward[LocalUser.Current.LukyDrawWithGoldCount]);
                }
                else
                {
                    StartDraw(ActivityManager.Singleton.LuckyDrawRandCookyGold());
                }
                // Counted after the spin is chosen so the script index moves on; a triple advances
                // it by 3 and skips two scripted entries.
                LocalUser.Current.LukyDrawWithGoldCount += m_drawMultipleTime;
                DB.SetInt("LukyDrawWithGoldCount", LocalUser.Current.LukyDrawWithGoldCount);
                CloudLoginManager.Instance.UploadUserData(null, null);
            }
            else
            {
                PaymentManager.GetInstance().CartType = "UIGamb";
                LoginState.Instance.PopUpStoreUI(UIStore.StoreTab.COIN, true);
            }
        }
    }

    void OnWatchVideo()
    {
        // If the ad is unavailable or the cooldown is running, the click does nothing.
        if (CanWatchVideo(freeSpin))
        {
            GlobalVars.Ads.ShowGiftAd(() =>
            {
                if (GameEnviroment.Instance.EnableGA)
                {
                    GA_Wrapper.AddDesignEvent("Ads:StartGambling", null);
                    UnityEngine.Analytics.AnalyticsEvent.Custom("Ads:StartGambling", null);
                    GA_Wrapper.AddDesignEvent("Gamb:StartWithAds", 1f, null);
                }

                if (GameEnviroment.Instance.CurSkin == SkinName.CandyWorld)
                {
                    Adjust.Instance.TrackEvent("ADJUST_EVENT_TOKEN_1");
                }
                if (GameEnviroment.Instance.CurSkin == SkinName.FishCrush)
                {
                    Adjust.Instance.TrackEvent("ADJUST_EVENT_TOKEN_2");
                }

                // Non-JellyJam skins store the start time read by GetLuckyDrawWatchVideoCountDown;
                // the CountDownManager timer below starts on every skin.
                if (GameEnviroment.Instance.CurSkin != SkinName.JellyJam)
                {
                    DB.SetLong(KEY_LUCKY_DRAW, System.DateTime.Now.Ticks);
                }
                StartDraw(ActivityManager.Singleton.LuckyDrawRandCooky());
                CountDownManager.Instance.StartCountDown(KEY_LUCKY_DRAW, WatchVideoTime, CountDownManager.CountDownType.Local);
                // Turns per-frame countdown polling back on so the label and button track the new
                // cooldown.
                m_isRefreshWatchVideoHint = true;
                SaveFreeDrawCount();
            }, freeSpin);
        }
    }

    /// <summary>
    /// Video draw is available when the ad is ready and either no start time is stored, interval
    /// control is off, or the cooldown has ended.
    /// </summary>
    public static bool CanWatchVideo(string id = "")
    {
        if (!DB.HasKey(KEY_LUCKY_DRAW) || GameEnviroment.Instance.DisableRewardedVideoIntervalControll)
        {
            return GlobalVars.Ads.IsGiftAdAvailable(id);
        }
        else
        {
            if (!CountDownManager.Instance.CountDown(KEY_LUCKY_DRAW, CountDownManager.CountDownType.Local))
            {
                return GlobalVars.Ads.IsGiftAdAvailable(id);
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Re-syncs the draw panel: ticket count, ticket-vs-coin cost display, stopped light animation,
    /// countdown label and video button.
    /// </summary>
    private void RefreshDrawTrans()
    {
        m_drawBtn.isEnabled = true;
        int count = GameUserItemManager.Instance.GetItemCount(PurchasedItem.ItemDrawChance);
        m_itemNum.text = "x" + count;
        // Ticket cost shows only if there are enough tickets for the whole multiple; 2 tickets at
        // multiple 3 shows the coin price.
        if (count >= m_drawMultipleTime)
        {
            m_drawByCoin.gameObject.SetActive(false);
            m_drawByItem.gameObject.SetActive(true);
        }
        else
        {
            m_drawByCoin.gameObject.SetActive(true);
            m_drawByItem.gameObject.SetActive(false);
        }

        m_bgAnim["lucklightrotate"].time = 0;
        m_bgAnim.Sample();
        m_bgAnim.Stop();
        if (CanWatchVideo(freeSpin))
        {
            if (m_countDown != null)
            {
                m_countDown.gameObject.SetActive(false);
            }
        }
        else
        {
            RefreshWatchVideoCountDown();
        }

        // Video draws are single spins, so the button is disabled while the triple multiple is
        // selected.
        if (m_drawMultipleTime == 1)
        {
            m_watchVideoBtn.isEnabled = CanWatchVideo(freeSpin);
        }
        else
        {
            m_watchVideoBtn.isEnabled = false;
        }
    }

    private void RefreshWatchVideoCountDown()
    {
        if (m_isRefreshWatchVideoHint)
        {
            // While the cooldown runs, the label shows the remaining time and the video button is
            // held off; when it ends the label hides and polling stops.
            if (CountDownManager.Instance.CountDown(KEY_LUCKY_DRAW, CountDownManager.CountDownType.Local))
            {
                if (m_countDown != null)
                {
                    m_countDown.text = "Free able in " + CountDownManager.Instance.GetCountDownStr(KEY_LUCKY_DRAW, CountDownManager.CountDownType.Local);
                    m_countDown.gameObject.SetActive(true);
                }
                m_watchVideoBtn.isEnabled = false;
            }
            else
            {
                if (m_countDown != null)
                {
                    m_countDown.gameObject.SetActive(false);
                }
                m_isRefreshWatchVideoHint = false;
                m_watchVideoBtn.isEnabled = GlobalVars.Ads.IsGiftAdAvailable(freeSpin);
            }
        }
    }

    /// <summary>
    /// Static check usable without an open window: returns true when no start time is stored or the
    /// hour has passed, and fills timeStr only when a time is stored.
    /// </summary>
    public static bool GetLuckyDrawWatchVideoCountDown(ref string timeStr)
    {
        bool value = false;
        if (DB.HasKey(KEY_LUCKY_DRAW))
        {
            long lastTicks = DB.GetLong(KEY_LUCKY_DRAW);
            // Remaining ticks are start plus one hour minus now; e.g. 90 s remaining formats as
            // "01:30".
            long countDown = lastTicks + WatchVideoTime * TimeSpan.TicksPerSecond - System.DateTime.Now.Ticks;
            // Minutes are not wrapped at 60, so a full hour shows as "60:00".
            timeStr = string.Format("{0:D2}:{1:D2}", countDown / TimeSpan.TicksPerMinute, countDown / TimeSpan.TicksPerSecond % 60);
            if (countDown <= 0)
            {
                value = true;
            }
        }
        else
        {
            value = true;
        }
        return value;
    }

    /// <summary>
    /// Adds the multiple to a persisted counter; called after ticket and video draws but not after
    /// coin draws.
    /// </summary>
    private void SaveFreeDrawCount()
    {
        int freeLuckyDrawTimes = DB.GetInt("LukyDrawFreeTimes");
        DB.SetInt("LukyDrawFreeTimes", freeLuckyDrawTimes + m_drawMultipleTime);
    }

    /// <summary>
    /// Rescales the coin price and all twelve sector counts for the current multiple; needs
    /// m_itemNums filled by OnCreate.
    /// </summary>
    private void RefreshDrawCoin()
    {
        m_drawCoin.text = (CustomConfig.DrawCoin * m_drawMultipleTime).ToString();

        List<ActivityManager.ActivityLuckyDrawReward> rewardDatas = ActivityManager.Singleton.GetLuckyDrawRewardData();
        Transform fan = m_wheel.Find("Fan");

        for (int i = 0; i < 12; i++)
        {
            m_itemNums[i].text = (rewardDatas[i].rewards.Items[0].Value * m_drawMultipleTime).ToString();
        }
    }

    void OnDraw1()
    {
        // The multiple must be set before the refreshes, since each of them reads it.
        m_drawMultipleTime = 1;
        RefreshDrawCoin();
        RefreshDrawTrans();
        RefreshDrawTimes();
	}

    void OnDraw3()
    {
        m_drawMultipleTime = 3;
        RefreshDrawCoin();
        RefreshDrawTrans();
        RefreshDrawTimes();
    }

    /// <summary>Marks the chosen multiple's button and shows the tickets that a draw takes.</summary>
    private void RefreshDrawTimes()
    {
        m_draw1.transform.FindChild<UISprite>("Selected").gameObject.SetActive(m_drawMultipleTime == 1);
        m_draw3.transform.FindChild<UISprite>("Selected").gameObject.SetActive(m_drawMultipleTime == 3);
        m_drawByItem.FindChild<UILabel>("DrawItem").text = "x" + m_drawMultipleTime;
    }
}
