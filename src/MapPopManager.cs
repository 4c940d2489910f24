/*
 * Collects map pop-up windows into a ten-slot priority queue and decides which ones to enqueue.
 * Each Pop method checks its own conditions (version numbers, unread notices, stage progress,
 * cooldown timestamps, stored counters) and, when they pass, hands a window and a preferred slot
 * to SetPopWindowInMap. That method fills InMapNeedPopWindowList on first use and moves a request
 * for a taken slot to the next free one. GetMapPopWindow later removes the lowest-numbered window,
 * and HasMapPopWindow reports whether any remain. The list and both cooldown timestamps are
 * static, so every caller shares one queue and one set of timers for the life of the process.
 */
using System.Collections.Generic;
using UnityEngine;
using MaterialUI;
using System;
using System.Linq;
using Sdl;
using Boomlagoon.JSON;
using I2.Loc;

/// <summary>
/// 弹出窗口管理
/// </summary>
public class MapPopManager
{
    /// <summary>
    /// Realtime-since-startup value before which the ad-driven daily reward pop is held back; it
    /// starts at 0, so the first check passes, and moves 300 seconds ahead each time that pop is
    /// queued.
    /// </summary>
    static float m_lastPopDailyTime = 0;

    /// <summary>
    /// Slot-indexed queue where the index is the priority (0 pops first) and null means an empty
    /// slot. It stays empty until the first SetPopWindowInMap call gives it ten null slots.
    /// </summary>
    public static List<UIWindow> InMapNeedPopWindowList = new List<UIWindow>();

    /// <summary>
    /// Realtime-since-startup deadline for the next challenge notice from
    /// PopStartChallengeFromNormalGame; it moves 600 seconds forward each time that notice is
    /// queued.
    /// </summary>
    static float m_challengePopSpace = 0;

    #region 版本提示
    /// <summary>   
    /// 如果有新的版本就提示
    /// </summary>
    public static void PopNewVersion()
    {
        // A visible message box blocks the version prompt entirely for this call.
        if (UIWindowManager.Singleton.IsVisible<UIMessageBox>())
            return;

        // Exceptions, such as a stored NewVersion string that Convert.ToInt32 cannot parse, are
        // logged instead of thrown.
        try
        {
            int newVersionNumber = 0;
            //新版本提示
            int curVersion = 0;
            // Any positive ForceUpdate value, once a newer version exists, bypasses the network
            // and once-per-day checks below.
            bool _forceUpdate = DB.GetInt("ForceUpdate") > 0;
            if (DB.HasKey("NewVersion"))
            {
                curVersion = GameEnviroment.Instance.clientVersionNumber;
                newVersionNumber = Convert.ToInt32(DB.GetString("NewVersion"));

                // DayOfYear is always 1 to 366, so -1 never matches, and with no stored day the
                // per-day check cannot hold the prompt back.
                int lastShowDay = -1;
                if (DB.HasKey("LastShowNewVersionDay"))
                {
                    lastShowDay = DB.GetInt("LastShowNewVersionDay");
                }

                bool hasNew = true;
                // Example: client 105 and stored 106 is a newer version, so HasNewVersion is set.
                // The prompt then shows if forced; otherwise it is suppressed when offline or when
                // today's DayOfYear equals the stored day.
                if (curVersion >= newVersionNumber)
                {
                    hasNew = false;
                }
                else
                {
                    // Set whenever a newer version exists, even when the prompt itself is
                    // suppressed below.
                    GlobalVars.HasNewVersion = true;

                    if (_forceUpdate)
                    {
                        hasNew = true;
                    }
                    else if (Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        hasNew = false;
                    }
                    else if (lastShowDay == DateTime.Today.DayOfYear)
                    {
                        hasNew = false;
                    }
                    else
                    {
                        hasNew = true;
                    }
                }

                if (hasNew)
                {
                    UINewVersion newVersionWindow = UIWindowManager.Singleton.GetUIWindow<UINewVersion>();
                    newVersionWindow.SetNewVersion(newVersionNumber, curVersion);
                    // Slot 0 is the highest priority, so the version prompt comes out ahead of
                    // every other queued window.
                    SetPopWindowInMap(newVersionWindow, 0);
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError(e.ToString());
        }
    }
    #endregion

    #region 服务器公告
    /// <summary>
    /// 弹出服务器公告
    /// </summary>
    public static void PopNewNotice()
    {
        //服务器公告
        if (CloudStore.Instance != null)
        {
            // Queued at slot 2 only when at least one locally held notice is unread; a null
            // CloudStore instance skips the check.
            if (CloudStore.Instance.LocalNotice.Count(p => !p.IsRead) > 0)
            {
                UIServerNotice serverNoticeWindow = UIWindowManager.Singleton.CreateWindow<UIServerNotice>();
                SetPopWindowInMap(serverNoticeWindow, 2);
            }
        }
    }
    #endregion


    #region 每日奖励
    /// <summary>
    /// 每日奖励
    /// </summary>
    public static bool PopDailyReward()
    {
        // Below the configured stage count nothing is queued and false is returned.
        if (LocalUser.Current.StageAvailableCount < CapsConfig.Instance.OpenDailyRewardsStageNum)
        {
            return false;
        }
        else
        {
            // When today's reward is claimable, the window is queued at slot 3 with no cooldown
            // and the method returns true.
            bool canGetThisDay = LocalUser.Current.CanGetDailyReward(out _);
            if (canGetThisDay)
            {
                if (GameEnviroment.Instance.EnableGA)
                {
                    GameAnalyticsSDK.GA.AddDesignEvent("DailyRewards:NormalPop");
                }
                SetPopWindowInMap(UIWindowManager.Singleton.GetUIWindow<UIDailyRewards>(), 3);
            }
            else
            {
                // Unclaimable branch: the ad-driven pop is tried only when no move to the next
                // stage is pending, the cooldown has passed, and the stored VideoDaily value is 0.
                if (LocalUser.Current.NeedMoveHeadToNextStage > 0)
                {
                    return false;
                }
                else if (Time.realtimeSinceStartup < m_lastPopDailyTime)
                {
                    return false;
                }
                else if (DB.GetInt("VideoDaily") == 0)
                {
                    // Example: queued at realtime 1000, so further ad-driven pops are held back
                    // until 1300.
                    m_lastPopDailyTime = Time.realtimeSinceStartup + 300;

                    if (GameEnviroment.Instance.EnableGA)
                    {
                        GameAnalyticsSDK.GA.AddDesignEvent("DailyRewards:DailyReward_AdsPop");
                    }

                    SetPopWindowInMap(UIWindowManager.Singleton.GetUIWindow<UIDailyRewards>(), 3);
                }
                // Returns false here even when the ad-driven window was queued, since
                // canGetThisDay is false on this branch.
                return canGetThisDay;
            }

            return canGetThisDay;
        }
    }
    #endregion

    #region 推送提示可领取体力
    /// <summary>
    /// 推送提示可领取体力
    /// </summary>
    public static void PopNoticaions()
    {
        NotificationManager.Singleton.PopNotification();
    }
    #endregion

    #region 礼包
    public static void PopGiftBag(GiftBagManager.PopPos popPos)
    {
        // Returns early unless gifts are enabled and the popPos last stored on UIGift is Home; the
        // argument is stored only when GiftBagManager runs the callback.
        if (!GameEnviroment.Instance.OpenGift) return;
        if (UIGift.popPos != GiftBagManager.PopPos.Home) return;


        // Skipped while an FTUE is running, and until more than one stage is available.
        if (FtueManager.Instance == null || (!FtueManager.Instance.HasFtue()))
        {
            if (LocalUser.Current.StageAvailableCount > 1)
            {
                // When a daily reward is claimable (past its open stage), the gift offer is skipped
                // so the two do not compete.
                if (GameEnviroment.Instance.OpenGift && !(LocalUser.Current.StageAvailableCount >= CapsConfig.Instance.OpenDailyRewardsStageNum && LocalUser.Current.CanGetDailyReward(out _)))
                {
                    // GiftBagManager decides whether the gift shows; the callback records popPos
                    // and queues UIGift at slot 5.
                    GiftBagManager.Instance.PopGift(popPos, () =>
                    {
                        UIGift.popPos = popPos;
                        SetPopWindowInMap(UIWindowManager.Singleton.GetUIWindow<UIGift>(), 5);
                    }, false);
                }
            }
        }
    }
    #endregion

    #region Challenge

    public static void PopStartChallenge()
    {
        // Requires challenges enabled and at least 30 available stages. It queues the reward
        // window when an earlier challenge has a claimable reward, otherwise the notice, both at
        // slot 5.
        if (GameEnviroment.Instance.UseChallenge && LocalUser.Current.StageAvailableCount >= 30)
        {
            if (ChallengeManager.HasChallengeBeforeNow() && ChallengeManager.CanGetChallengeReward())
            {
                SetPopWindowInMap(UIWindowManager.Singleton.GetUIWindow<UIChallengeReward>(), 5);
            }
            else
            {
                SetPopWindowInMap(UIWindowManager.Singleton.GetUIWindow<UIChallengeNotice>(), 5);
            }
        }
    }

    public static void PopStartChallengeFromNormalGame()
    {
        // Only mid-progression: no pending stage move, at least 30 stages available, and fewer
        // than the total stage count.
        if (GameEnviroment.Instance.UseChallenge && 
            LocalUser.Current.NeedMoveHeadToNextStage == 0 &&
            LocalUser.Current.StageAvailableCount >= 30 &&
            LocalUser.Current.StageAvailableCount < CapsConfig.TotalStageCount)
        {
            int fail = DB.GetInt("ContinuousFailCount");
            // Needs two or more consecutive fails and an expired cooldown. Example: queued at 500,
            // so the next notice is possible only after 1100.
            if (fail > 1 && Time.realtimeSinceStartup > m_challengePopSpace)
            {
                m_challengePopSpace = Time.realtimeSinceStartup + 600f;

                SetPopWindowInMap(UIWindowManager.Singleton.GetUIWindow<UIChallengeNotice>(), 5);
            }
        }
    }
    #endregion

    #region 幸运转盘
    public static void PopLuckyDraw()
    {
        //未通过指定关卡，不显示转盘
        if (LocalUser.Current.FinishedStageCount < CustomConfig.OpenLuckyDrawStage)
        {
            return;
        }

        // A pending move value of exactly 1 blocks the pop; other values do not stop it here.
        if (LocalUser.Current.NeedMoveHeadToNextStage == 1)
        {
            return;
        }

        // For the JellyJam skin, the static key strings on UIActivityDraw are overwritten before
        // CanWatchVideo reads freeSpin below.
        if (GameEnviroment.Instance.CurSkin == SkinName.JellyJam)
        {
            UIActivityDraw.freeSpin = "freeSpin";
            UIActivityDraw.spinReward = "spinReward";
            UIActivityDraw.enterSpin = "spin";
        }

        // On the first login of the day (count 0), one draw chance is granted if gold plus ad
        // draws total fewer than 3 and the player holds none. Example: 1 gold and 1 ad with 0
        // chances adds one chance and increments LuckyDrawItemFreeCount.
        if (LocalUser.Current.LoginCountToday == 0)
        {
            int adCount = DB.GetInt("LukyDrawFreeTimes");
            if (LocalUser.Current.LukyDrawWithGoldCount + adCount < 3)
            {
                int count = GameUserItemManager.Instance.GetItemCount(PurchasedItem.ItemDrawChance);
                if (count == 0)
                {
                    int c = DB.GetInt("LuckyDrawItemFreeCount");
                    DB.SetInt("LuckyDrawItemFreeCount", c + 1);

                    GameUserItemManager.ItemEvent = "Spin";
                    GameUserItemManager.Instance.AddItem(PurchasedItem.ItemDrawChance, 1, 0);
                }
            }
        }

        // Queued at slot 3 if a video spin is available or the player holds at least one draw
        // chance, including one granted just above.
        if (UIActivityDraw.CanWatchVideo(UIActivityDraw.freeSpin) || GameUserItemManager.Instance.GetItemCount(PurchasedItem.ItemDrawChance) > 0)
        {
            if (GameEnviroment.Instance.EnableGA)
            {
                GameAnalyticsSDK.GA.AddDesignEvent("Gamb:Pop");
            }

            MapPopManager.SetPopWindowInMap(UIWindowManager.Singleton.GetUIWindow<UIActivityDraw>(), 3);
        }
    }
    #endregion

    //各种弹出窗口按序号排队，序号最小的弹出窗口先被弹出，序号已被占用时顺延到下一个
    public static bool SetPopWindowInMap(UIWindow window, int order = 5)
    {
        // Negative orders are rejected with false.
        if (order < 0)
        {
            return false;
        }

        // The first call creates ten null slots, indices 0 to 9.
        if (InMapNeedPopWindowList.Count == 0)
        {
            for (int i = 0; i < 10; ++i)
            {
                InMapNeedPopWindowList.Add(null);
            }
        }

        // A window already queued in any slot is not added twice; false is returned.
        if (InMapNeedPopWindowList.Contains(window))
        {
            return false;
        }

        // A taken slot retries at the next index. Example: order 3 with slots 3 and 4 occupied
        // lands in 5. If slot 9 is taken, the request is dropped with an error log.
        if (InMapNeedPopWindowList[order] != null)
        {
            if (order >= 9)
            {
                Debug.LogError("Too more pop ui in map please check again!");
                return false;
            }

            return SetPopWindowInMap(window, ++order);
        }
        else
        {
            InMapNeedPopWindowList[order] = window;
            return true;
        }
    }

    //清楚所有弹窗排队
    public static void ClearMapPopWindow()
    {
        // Slots are nulled but the list keeps its ten entries, so the setup in SetPopWindowInMap
        // does not run again.
        for (int i = 0; i < InMapNeedPopWindowList.Count; ++i)
        {
            InMapNeedPopWindowList[i] = null;
        }
    }

    //获取一个弹窗
    public static UIWindow GetMapPopWindow()
    {
        UIWindow popWindow = null;
        // Scans from index 0, so the lowest occupied slot wins and is emptied; it returns null
        // when every slot is empty or the list has no slots yet.
        for (int i = 0; i < InMapNeedPopWindowList.Count; ++i)
        {
            if (InMapNeedPopWindowList[i] != null)
            {
                popWindow = InMapNeedPopWindowList[i];
                InMapNeedPopWindowList[i] = null;
                break;
            }
        }

        return popWindow;
    }

    //是否有存储的弹窗
    public static bool HasMapPopWindow()
    {
        // Same scan as GetMapPopWindow without removing anything; returns false when the list has
        // no slots yet.
        for (int i = 0; i < InMapNeedPopWindowList.Count; ++i)
        {
            if (InMapNeedPopWindowList[i] != null)
            {
                return true;
            }
        }

        return false;
    }
}
