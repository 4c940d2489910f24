/*
 * Sequences map-screen UI: a three-phase timed transition after a blocker is passed, and checks
 * that queue pop-ups into MapPopManager or show the next queued one. SetBlockerHidePointStart
 * starts the transition, and repeated UpdateBlocker calls move it from a 1 s pause to a 0.3 s
 * flash-in to a 1.2 s flash-out, returning true while any phase runs. The Check…Pop methods
 * enqueue windows by condition. CheckPopUpWindow dequeues one only in the map flow, outside
 * festival mode, with no FTUE running and no pop-up currently shown. Create returns a CookyMapUI,
 * and the protected constructor stores the newest instance in Instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.Analytics;

public class MapUI {
    static readonly float HidePointTime = 1f;
    static readonly float FlashInTime = 0.3f;
    static readonly float FlashOutTime = 1.2f;

    /// <summary>
    /// Phase start times, where 0 means inactive. Each phase zeroes its own field when it sets the
    /// next, and UpdateBlocker handles the first nonzero one in order.
    /// </summary>
    float m_passBlocker_HidePointStartTime;
    float m_passBlocker_FlashInStartTime;
    float m_passBlocker_FlashOutStartTime;

    protected float LastCheckPopTime = 0;

    public static MapUI Instance;

    private bool m_isPopedDailyReward = false;

    private bool m_hasCheckedPopNotification = false;

    protected MapUI()
    {
        // Each construction replaces Instance, so other code reaches the most recently created
        // object.
        Instance = this;
    }

    public static MapUI Create() {
        // The subclass constructor runs this protected base constructor, so Instance is set here
        // too.
        return new CookyMapUI();
    }

    //刷新过不同关卡
    public bool UpdateBlocker()
    {
        //在隐藏铲子那里停留1s，然后过渡动画开始
        if (m_passBlocker_HidePointStartTime > 0)
        {
            // Phase 1: until 1 s has passed, the back button stays locked and true is returned.
            // Example: started at 10.0, a call at 11.05 gives dt 1.05, so flash-in starts and
            // UIFlash is shown.
            float dt = Timer.GetSysTimeSinceStartUp() - m_passBlocker_HidePointStartTime;
            GlobalVars.LockBackButton = true;
            if (dt > HidePointTime)
            {
                m_passBlocker_HidePointStartTime = 0;
                m_passBlocker_FlashInStartTime = Timer.GetSysTimeSinceStartUp();

                UIWindow flash = UIWindowManager.Singleton.CreateWindow<UIWindow>("UIFlash", UIWindowManager.Anchor.Center, false, true);
                flash.ShowWindow();

                // Unlocked only at the phase boundary; the next phase locks it again on its next
                // call.
                GlobalVars.LockBackButton = false;
            }
            return true;
        }

        //消失为第一步动画，这个当前面片消失后会有一个过渡动画
        if (m_passBlocker_FlashInStartTime > 0)
        {
            // Phase 2: after 0.3 s the blocker is refreshed while the flash covers it, then the
            // flash window is hidden and phase 3 starts.
            float dt = Timer.GetSysTimeSinceStartUp() - m_passBlocker_FlashInStartTime;
            GlobalVars.LockBackButton = true;
            if (dt > FlashInTime)
            {
                //初始化一个新面片出现
                MapController.Instance.RefreshBlocker();

                m_passBlocker_FlashInStartTime = 0;
                m_passBlocker_FlashOutStartTime = Timer.GetSysTimeSinceStartUp();

                UIWindow flash = UIWindowManager.Singleton.CreateWindow("UIFlash", UIWindowManager.Anchor.Center, false, true);
                flash.HideWindow(true);

                GlobalVars.LockBackButton = false;
            }
            return true;
        }

        //面片出现，开始下一步游戏关卡
        if (m_passBlocker_FlashOutStartTime > 0)
        {
            // Phase 3: after 1.2 s the new stage move starts and the sequence ends, so later calls
            // return false.
            float dt = Timer.GetSysTimeSinceStartUp() - m_passBlocker_FlashOutStartTime;
            GlobalVars.LockBackButton = true;
            if (dt > FlashOutTime)
            {
                m_passBlocker_FlashOutStartTime = 0;
                MapController.Instance.SetNewStageMoveStart();

                GlobalVars.LockBackButton = false;
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// 在地图中弹出排队中的下一个弹窗
    /// </summary>
    public virtual void CheckPopUpWindow(MapController.MoveFlow moveToType)
    {
        // Acts only in the Map app flow and outside festival mode.
        if (GlobalVars.CurAppFlow != TAppFlow.Map)
        {
            return;
        }

        if (FestivalManager.Instance.isFestivalMode)
        {
            return;
        }

        // The two branches differ only in FTUE state: an FtueManager with no active FTUE, or no
        // FtueManager at all. Both also need a queued window and the MapController move flow.
        if (FtueManager.Instance != null && !FtueManager.Instance.HasFtue() && MapPopManager.HasMapPopWindow() && moveToType == MapController.MoveFlow.MapController)
        {
            // A window is dequeued only while no pop-up is shown, so at most one leaves the queue
            // per call.
            if (LoginState.Instance.GetPopUpWindow() == null)
            {
                LoginState.Instance.PopUpWindow(MapPopManager.GetMapPopWindow());
            }
        }
        else if (FtueManager.Instance == null && MapPopManager.HasMapPopWindow() && moveToType == MapController.MoveFlow.MapController)
        {
            if (LoginState.Instance.GetPopUpWindow() == null)
            {
                LoginState.Instance.PopUpWindow(MapPopManager.GetMapPopWindow());
            }
        }
    }

    public void ShowMapStory()
    {
        if (UIWindowManager.Singleton.IsVisible<UIFTUENew>())
        {
            return;
        }

        // Reaching exactly 2 available stages records the SawMap starter step.
        if (LocalUser.Current.StageAvailableCount == 2)
        {
            GlobalVars.InvokeStarterStep(StarterStep.SawMap);
        }
        if (GlobalVars.NeedPlayArearTip == 1)
        {
            // The area tip flag is cleared and stored before the story window pops, so a later
            // call skips this block.
            GlobalVars.NeedPlayArearTip = 0;
            DB.SetInt("NeedPlayArearTip", GlobalVars.NeedPlayArearTip);

            LoginState.Instance.PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UIStory>());
            UIWindowManager.Singleton.GetUIWindow<UIStory>().ShowAreaText(MapController.Instance.BirdFly);
        }
    }

    #region 評論
    public bool PopRate()
    {
        // Goes on when OpenGoldRate is nonzero or NeedPopRate is 1; users who already commented
        // get false. Returns true once the confirm box has been shown.
        if (ServerFlag.Instance.GetIntFlag("OpenGoldRate") == 0)
        {
            if (DB.GetInt("NeedPopRate") != 1)
            {
                return false;
            }
        }

        if (GlobalVars.HasComment == 1)
        {
            return false;
        }

        if (GameEnviroment.Instance.EnableGA)
        {
            GameAnalyticsSDK.GA.AddDesignEvent("Social:Rate Start");
            AnalyticsEvent.Custom("Social:Rate Start");
        }

        // Key MsgRateUs1 when OpenGoldRate is on, MsgRateUs otherwise.
        string rateStr = Localization.Get("MsgRateUs1");
        if (ServerFlag.Instance.GetIntFlag("OpenGoldRate") == 0)
        {
            rateStr = Localization.Get("MsgRateUs");
        }
        // Both callbacks set HasComment to 1 and delete NeedPopRate, so later calls to this method
        // return false; only the second opens the rate URL.
        UIMessageBox.ShowConfirm(rateStr, false, delegate
        {
            GlobalVars.HasComment = 1;
            DB.SetInt("HasComment", GlobalVars.HasComment);

            DB.DeleteKey("NeedPopRate");

            BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow();
        }, delegate
        {
            BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow();
            GlobalVars.Ads.SetResumeAdOff();
            Application.OpenURL(GameEnviroment.Instance.RateUrl);

            if (ServerFlag.Instance.GetIntFlag("OpenGoldRate") == 1)
            {
                // Coins are granted only while HasComment is still 0; it is set to 1 a few lines
                // below.
                if (GlobalVars.HasComment == 0)
                {
                    PaymentManager.CoinsEvent = "Comment";
                    PaymentManager.GetInstance().AddCoins(100, true);
                }

                UIMessageBox.Show(Localization.Get("RateRewardMsg"), false, null);
            }

            GlobalVars.HasComment = 1;
            DB.SetInt("HasComment", GlobalVars.HasComment);

            DB.DeleteKey("NeedPopRate");

            if (GameEnviroment.Instance.EnableGA)
            {
                if (ServerFlag.Instance.GetIntFlag("OpenGoldRate") == 1)
                {
                    GameAnalyticsSDK.GA.AddResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source, "Coins", 100, "Func", "RateUs");
                }
                GameAnalyticsSDK.GA.AddDesignEvent("Social:RateUS");
                AnalyticsEvent.Custom("Social:RateUS");
            }

            if (ServerFlag.Instance.GetIntFlag("OpenGoldRate") == 1)
            {
                TDGAVirtualCurrency.OnReward(100, "RateUs");
            }
        }, Localization.Get("RateUSNo"), Localization.Get("RateUSOK"));

        return true;
    }

    /// <summary>
    /// 第23关、第42关、第82关、第122关都需要判断是否要弹出评论
    /// </summary>
    /// <param name="newStageNumber"></param>
    public bool CheckRatePop(int newStageNumber)
    {
        if (GlobalVars.HasComment == 0)
        {
            // Only for users with no comment: stages 23, 42, 82 and 122 queue UIComment at the
            // default slot 5. Example: stage 42 queues it and returns true; stage 43 returns
            // false.
            if (newStageNumber == 23 || newStageNumber == 42 || newStageNumber == 82 || newStageNumber == 122)
            {
                //rate
                MapPopManager.SetPopWindowInMap(UIWindowManager.Singleton.GetUIWindow<UIComment>());
                return true;
            }
        }

        return false;
    }
    #endregion

    #region 过关奖励
    /// <summary>
    /// 第一次过关奖励
    /// </summary>
    /// <param name="rewardData"></param>
    public virtual bool CheckMapRewardPop(LevelRewards rewardData)
    {
        // Needs both the reward object and its rewards list non-null; an empty list still queues
        // the window.
        if (rewardData != null && rewardData.rewards != null)
        {
            UIUnlockItem unlockItem = UIWindowManager.Singleton.CreateWindow<UIUnlockItem>();
            unlockItem.SetRewards(rewardData.rewards);
            MapPopManager.SetPopWindowInMap(unlockItem);
            return true;
        }

        return false;
    }
    #endregion

    public virtual bool CheckChallengeNoticePop()
    {
        // Fires only when available stages equal the configured open stage exactly, online with
        // challenges on. It points the notice's BackWindow at UIStageInfo and stores
        // HasOpenChallenge as 1.
        if (LocalUser.Current.StageAvailableCount == CapsConfig.Instance.OpenChallengeStageNum)
        {
            if (!GameEnviroment.Instance.OffLineMode && GameEnviroment.Instance.UseChallenge)
            {
                UIChallengeNotice challengeNotice = UIWindowManager.Singleton.GetUIWindow<UIChallengeNotice>();
                challengeNotice.BackWindow = UIWindowManager.Singleton.GetUIWindow<UIStageInfo>();
                MapPopManager.SetPopWindowInMap(challengeNotice);
                ChallengeManager.HasOpenChallenge = 1;
                DB.SetInt("HasOpenChallenge", 1);

                return true;
            }
            else
            {
                return false;
            }
        }

        return false;
    }

    public bool CheckRiddleStagePop()
    {
        // Matches riddles whose unlock stage equals the finished stage count; any number of
        // matches queues UIUnlockRiddle once.
        List<RiddleData> tempRiddles = RiddleManager.m_datas.Where(p => p.unlockStage == LocalUser.Current.FinishedStageCount).ToList();
        if (tempRiddles.Count > 0)
        {
            UIUnlockRiddle unlockRiddle = UIWindowManager.Singleton.GetUIWindow<UIUnlockRiddle>();
            MapPopManager.SetPopWindowInMap(unlockRiddle);

            return true;
        }

        return false;
    }

    public void SetBlockerHidePointStart() {
        // Starts the transition, so UpdateBlocker reports true from its next call.
        m_passBlocker_HidePointStartTime = Timer.GetSysTimeSinceStartUp();
    }
}
