/*
 * Runs a weekly collection event: players gather blocks of the configured colors while clearing
 * their newest stage, and claim tiered rewards once the saved count reaches each tier's threshold.
 * Init reads the event table and the matching reward table, choosing the second event row while
 * the Christmas activity is on. CheckActive then decides from level, weekday and hour whether the
 * event window is open. During play, AddTempCollect buffers pieces, ClearTempCollect drops them on
 * failure and AddCollectCount commits them on success. CollectCount, RewardState and
 * LastCollectColor write through to DB on every set, so progress survives restarts.
 */
using System.Collections.Generic;
public class CollectionManager : BaseManager
{
    public static CollectionManager Instance { private set; get; }
    public List<CollectionInfo> infos;
    public List<CollectionReward> rewards;
    public CollectionInfo currentInfo;

    public const string Key_Collect_Count = "Key_Collect_Count";
    public const string Key_Reward_State = "Key_Collect_Reward_State";
    public const string Key_Get_All_Reward = "Key_Collect_Get_All_Reward";
    public const string Key_Last_Collect_Color = "Key_Last_Collect_Color";

    private int collectCount;
    public int tempCount; //本关卡收集变量
    public int lastCollectCount; //活动结束前缓存收集数量，为了弹出时显示

    private int rewardState;

    private int lastCollectColor;

    /// <summary>
    /// Works as a singleton: the first construction registers itself and loads all state, and any
    /// later one throws, so the instance must be cleared before a replacement is built.
    /// </summary>
    public CollectionManager()
    {
        if (Instance == null)
        {
            Instance = this;
            Init();
        }
        else
        {
            throw new System.Exception();
        }
    }
    /// <summary>
    /// CheckActive sets this true only after confirming RewardState is below rewards.Count; the
    /// reward lookups below index rewards[RewardState] on that basis.
    /// </summary>
    public bool isActive;
    /// <summary>
    /// Midnight of the most recent OpenDayOfWeek, set by CheckActive; the event window runs
    /// Duration hours from this moment.
    /// </summary>
    private System.DateTime activeTime;
    //每周的第几天
    public int OpenDayOfWeek
    {
        get
        {
            return currentInfo.openDayOfWeek;
        }
    }
    public int Duration
    {
        get
        {
            return currentInfo.duration;
        }
    }
    public List<TBlockColor> CollectColor
    {
        get
        {
            return currentInfo.collectColor;
        }
    }
    public int OpenLevel
    {
        get
        {
            return currentInfo.openLevel;
        }
    }
    public int CloseLevel
    {
        get
        {
            return currentInfo.closeLevel;
        }
    }
    public int CollectCount
    {
        get
        {
            return collectCount;
        }
        set
        {
            collectCount = value;
            DB.SetInt(Key_Collect_Count, collectCount);
        }
    }

    public int RewardState
    {
        get
        {
            return rewardState;
        }
        set
        {
            rewardState = value;
            DB.SetInt(Key_Reward_State, rewardState);
        }
    }

    public int LastCollectColor
    {
        get
        {
            return lastCollectColor;
        }
        set
        {
            lastCollectColor = value;
            DB.SetInt(Key_Last_Collect_Color, lastCollectColor);
        }
    }

    /// <summary>
    /// Clearing Instance first is required, because the constructor throws whenever an instance is
    /// already registered.
    /// </summary>
    public override void Reload()
    {
        Instance = null;
        new CollectionManager();
    }

    //初始化
    private void Init()
    {
        LoadCollectionConfig();

        // Row 1 of the event table is the festive variant and row 0 the regular one; the reward
        // table loaded next follows whichever row is chosen.
        if(FestivalManager.Instance.christmasActivity.IsActive)
        {
            currentInfo = infos[1];
        }
        else
        {
            currentInfo = infos[0];
        }
        LoadCollectionReward(currentInfo.rewardPath);

        // Read before CheckActive, which may zero the saved count when the window has closed, so
        // the pre-reset total is still available to show.
        lastCollectCount = DB.GetInt(Key_Collect_Count);
        CheckActive();
        tempCount = 0;
    }

    public void CheckActive()
    {
        if(!GameEnviroment.Instance.OpenCollection)
        {
            isActive = false;
            return;
        }

        // Players below OpenLevel never see the event. Past CloseLevel it stays on only while they
        // still hold saved pieces.
        if(LocalUser.Current.StageAvailableCount<OpenLevel || (LocalUser.Current.StageAvailableCount>CloseLevel && DB.GetInt(Key_Collect_Count)<=0))
        {
            isActive = false;
            return;
        }

        // A weekday of 0 is moved to 7, making the week run 1 to 7. Example: with OpenDayOfWeek 5
        // on day 3, AddDays(5-3-7) = -5 goes back to the previous day 5; on day 6, AddDays(-1)
        // gives yesterday.
        int weekDay = GlobalVars.TimeNow.DayOfWeek.ToInt();
        if (weekDay == 0)
            weekDay = 7;
        if(weekDay>=OpenDayOfWeek)
            activeTime = GlobalVars.TimeNow.Date.AddDays(OpenDayOfWeek - weekDay);
        else
           activeTime = GlobalVars.TimeNow.Date.AddDays(OpenDayOfWeek - weekDay-7);

        System.TimeSpan countDown = GlobalVars.TimeNow - activeTime;
        // Open only for the Duration hours after activeTime: with Duration 72, 34 hours after the
        // open-day midnight passes, but 80 hours does not.
        if(countDown.TotalSeconds>0 && countDown.TotalSeconds<new System.TimeSpan(Duration,0,0).TotalSeconds)
        {
            CollectCount = DB.GetInt(Key_Collect_Count);
            RewardState = DB.GetInt(Key_Reward_State);
            // Every tier already claimed, so the event stays off for the rest of this window.
            if(RewardState >= rewards.Count)
            {
                isActive = false;
            }
            else
            {
                if (FestivalManager.Instance.christmasActivity.IsActive)
                {
                    currentInfo = infos[1];
                }
                else
                {
                    currentInfo = infos[0];
                }
                // A stored color that differs from the current first collect color, including the
                // default -1 when nothing is stored, restarts progress from zero and records the
                // new color.
                LastCollectColor = DB.GetInt(Key_Last_Collect_Color, -1);

                if(LastCollectColor!=CollectColor[0].ToInt())
                {
                    CollectCount = 0;
                    RewardState = 0;
                    LastCollectColor = CollectColor[0].ToInt();
                }

                isActive = true;
            }
        }
        else
        {
            // Outside the window, saved progress is wiped so the next window starts fresh.
            CollectCount = 0;
            RewardState = 0;
            isActive = false;
        }
    }

    //活动倒计时
    public System.TimeSpan GetActiveCountDown()
    {
        if (!isActive)
            return System.TimeSpan.Zero;
        // Hours left in the window: with Duration 72 and 34 hours elapsed, this returns 38 hours;
        // a non-positive result is clamped to zero.
        System.TimeSpan countDown = new System.TimeSpan(Duration, 0, 0) - (GlobalVars.TimeNow-activeTime);
        if (countDown.CompareTo(System.TimeSpan.Zero)<=0)
            return System.TimeSpan.Zero;
        return countDown;
    }

    //获取奖励所需数量
    public int GetRweardNeedCount()
    {
        // Needs RewardState to be below rewards.Count, which holds while isActive is true.
        return rewards[RewardState].count;
    }

    //收集数量缓存
    public void AddTempCollect(TBlockColor color)
    {
        // Counts only in normal mode, on the player's furthest unlocked stage, and only for a
        // listed color, so replaying old stages adds nothing.
        if (isActive && GlobalVars.CurAppFlow == TAppFlow.GameMode_Normal && GlobalVars.CurStageNum == LocalUser.Current.StageAvailableCount && CollectColor.Contains(color))
        {
            tempCount++;
        }
    }

    //失败则清空缓存
    public void ClearTempCollect()
    {
        if(isActive)
        {
            tempCount = 0;
        }
    }

    //成功则提交数据
    public void AddCollectCount()
    {
        if(GlobalVars.CurAppFlow == TAppFlow.GameMode_Normal)
        {
            if(tempCount>0)
            {
                // The previous total is kept so GetCollectProcess(true) can report progress from
                // before this commit.
                lastCollectCount = CollectCount;
                CollectCount += tempCount;
                tempCount = 0;

                InGameNoticeManager.Instance.AddCollect();
            }
        }
    }

    //检查是否可以打开奖励弹窗
    public bool CheckRewardState()
    {
        // The && stops evaluation when inactive, so rewards is never indexed with an exhausted
        // RewardState.
        if(isActive && CollectCount>=rewards[RewardState].count)
        {
            return true;
        }
        return false;
    }

    //发送奖励
    public void SendRewards(List<GameRewards.RewardValue> rewards)
    {
        // Gold becomes coins. Infinite hearts start a timed free-heart period, and a timed
        // AddEatColor item becomes a time limit. Every other item goes to the item inventory;
        // entries of any other type are skipped.
        for (int i = 0; i < rewards.Count; i++)
        {
            if (rewards[i].Type == GameRewardType.Gold)
            {
                PaymentManager.GetInstance().AddCoins(rewards[i].Value, true);
            }
            else if (rewards[i].Type == GameRewardType.Item)
            {
                if (rewards[i].ItemId == PurchasedItem.Item_InfiniteHeart)
                {
                    HeartManager.StartFreeHeart(rewards[i].TimeLimit);
                }
                else if(rewards[i].ItemId==PurchasedItem.ItemPreGame_AddEatColor && rewards[i].TimeLimit>0)
                {
                    ItemTimeLimitManager.Instance.SetItemTimeLimit(rewards[i].ItemId, rewards[i].TimeLimit);
                }
                else
                {
                    GameUserItemManager.Instance.AddItem(rewards[i].ItemId, rewards[i].Value, rewards[i].TimeLimit);
                }
            }
        }
    }

    public void ChangeRewardState()
    {
        // Reaching the last tier reruns CheckActive, which turns the event off. The analytics name
        // is built after the increment, so the first claim reports tier 1.
        RewardState++;
        if(rewardState>=rewards.Count)
        {
            CheckActive();
        }
        GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("crushtime:finish_level"+RewardState, null);
        UnityEngine.Analytics.AnalyticsEvent.Custom("crushtime:finish_level"+RewardState, null);
    }

    public List<GameRewards.RewardValue> GetRewardItems()
    {
        return rewards[RewardState].rewards.Items;
    }

    /// <summary>
    /// Ratio of collected pieces to the current tier's threshold: 15 collected against a need of 20
    /// gives 0.75. It can exceed 1 before the tier is claimed.
    /// </summary>
    public float GetCollectProcess(bool isLast=false)
    {
        if (isLast)
        {
            return (float)lastCollectCount / (float)GetRweardNeedCount();
        }
        return (float)CollectCount / (float)GetRweardNeedCount();
    }

    public void LoginPush()
    {
        if(isActive)
        {
            MapPopManager.SetPopWindowInMap(UIWindowManager.Singleton.GetUIWindow<UICollectionInfo>(),(int)Map_Task.Collection);
            GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("crushtime:crushtime_popup", null);
            UnityEngine.Analytics.AnalyticsEvent.Custom("crushtime:crushtime_popup", null);
        }
    }

    public string GetCollectionIcon()
    {
        return GameUitil.CollectColorToIcon(CollectColor[0], false);
    }

    public string GetRewardIcon()
    {
        return rewards[RewardState].icon;
    }

    /// <summary>
    /// Columns are split on tabs or spaces: 1 open weekday, 2 duration in hours, 3 slash-separated
    /// color numbers, 4 reward table path, 5 open level, 7 icon. Columns 0 and 6 are not read.
    /// </summary>
    public void LoadCollectionConfig()
    {
        infos = new List<CollectionInfo>();
        ConfigOperator op = new ConfigOperator();
        string text = ResourceManager.Singleton.LoadTextFile("CollectionActivity");
        if (!string.IsNullOrEmpty(text))
        {
            List<string[]> lines = op.ReadTextTable(text, new string[] { "\t", " " });
            for (int i = 0; i < lines.Count; i++)
            {
                CollectionInfo info = new CollectionInfo();
                info.openDayOfWeek = System.Convert.ToInt32(lines[i][1]);
                info.duration = System.Convert.ToInt32(lines[i][2]);

                info.collectColor = new List<TBlockColor>();
                string[] colors = lines[i][3].Split('/');
                for(int j=0;j<colors.Length;j++)
                {
                    info.collectColor.Add((TBlockColor)System.Convert.ToInt32(colors[j]));
                }
                info.rewardPath = lines[i][4];
                info.openLevel = System.Convert.ToInt32(lines[i][5]);
                // CloseLevel is not read from the table; it is always 30 stages below the total
                // stage count.
                info.closeLevel = CapsConfig.TotalStageCount-30;
                info.icon = lines[i][7];
                infos.Add(info);
            }
        }
    }

    /// <summary>
    /// Each row is one tier, in claim order: column 1 is the piece count needed, column 2 the
    /// reward string and column 3 the icon.
    /// </summary>
    public void LoadCollectionReward(string path)
    {
        rewards = new List<CollectionReward>();
        ConfigOperator op = new ConfigOperator();
        string text = ResourceManager.Singleton.LoadTextFile(path);
        if (!string.IsNullOrEmpty(text))
        {
            List<string[]> lines = op.ReadTextTable(text, new string[] { "\t", " " });
            for (int i = 0; i < lines.Count; i++)
            {
                CollectionReward reward = new CollectionReward();
                reward.count = System.Convert.ToInt32(lines[i][1]);
                reward.rewards = CapsConfig.TranslateStrToRewards(lines[i][2]);
                reward.icon = lines[i][3];
                rewards.Add(reward);
            }
        }
    }

    public string GetCurrentIcon()
    {
        // Compares by reference to tell which event row was chosen; an unmatched row falls back to
        // the regular icon.
        if(currentInfo==infos[0])
        {
            return "collect_btn";
        }
        else if(currentInfo==infos[1])
        {
            return "btn_collect_christmas";
        }
        else
        {
            return "collect_btn";
        }
    }
}

public class CollectionInfo
{
    public int openDayOfWeek;
    public int duration;
    public List<TBlockColor> collectColor;
    public string rewardPath;
    public int openLevel;
    public int closeLevel;
    public string icon;
}

public class CollectionReward
{
    public int count;
    public GameRewards rewards;
    public string icon;
}
