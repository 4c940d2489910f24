/*
 * Runs a per-player chase event. A win on the player's newest stage starts a chase, reaching a box
 * stage arms a key with a timer, and reaching the key stage before the timer ends leads to the
 * reward popup. Each persisted field is written to DB by its property setter, so every assignment
 * is saved at once. The constructor loads the config and decides whether the event is active from
 * the date window, weekday and stage range. ChangeStateWhenWin advances the state, CheckKeyActive
 * expires keys, and CheckViewState turns a pending view state into one map popup. Progress is
 * wiped whenever the stored start date differs from today.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Analytics;
using GameAnalyticsSDK;
using GameAnalyticsSDK.Wrapper;

public class ChasingManager:BaseManager
{
    /// <summary>
    /// DB keys for the persisted fields. Changing a string means saved progress is no longer found
    /// under it.
    /// </summary>
    public const string Key_User_Open_Date = "Key_User_Open_Date_Chasing";
    public const string Key_User_Chasing_State = "Key_User_Chasing_State";
    public const string Key_Last_Start_Date = "Key_Last_Start_Chasing_Date";
    public const string Key_Start_Chasing_Stage = "Key_Start_Chasing_Stage";
    public const string Key_Chasing_View_State = "Key_Chasing_View_State";
    public const string Key_Key_Generate_Times = "Key_Key_Generate_Times";
    public const string Key_Start_Limit_Date = "Key_Chasing_Start_Limit_Date";
    public const string Key_Chasing_Had_Box = "Key_Chasing_Had_Box";
    public const string Key_New_Stage_In_Chasing = "Key_New_Stage_In_Chasing";
    /// <summary>
    /// Active weekdays run from 1 to 4 inclusive. CheckActive remaps DayOfWeek so that Sunday
    /// becomes 7, which puts Sunday outside this range.
    /// </summary>
    const int OpenWeekDay = 1;
    const int CloseWeekDay = 4;
    /// <summary>
    /// Limit on key timers per day. CheckKeyActive resets an expired key while KeyGenerateTimes is
    /// below this limit and fails the chase otherwise. For example, a first expiry with 1 key used
    /// resets; a second expiry with 2 keys used gives Fail.
    /// </summary>
    public const int DailyChasingTimes = 2;
    /// <summary>
    /// Once a box has already been found and the state is back at UnStart, this many wins on new
    /// stages re-arm a key without a new chase.
    /// </summary>
    public const int KeyActiveNeedStage = 2;
    
    /// <summary>
    /// Set by the constructor. A second construction throws unless Reload has cleared this first.
    /// </summary>
    public static ChasingManager Instance{ get; private set; }
    public ChasingConfig chasingConfig;

    /// <summary>
    /// Not persisted. It is recomputed by CheckActive and gates ChangeStateWhenWin, CheckViewState
    /// and CheckKeyActive.
    /// </summary>
    public bool isActive;
    private DateTime userOpenDate;
    private ChasingState state;
    private ChasingViewState viewState;
    private DateTime lastStartDate;
    private int startStageId;
    private int keyGenerateTimes;
    private DateTime startLimitDate;
    private bool isHadBox;
    private int newStageInChasing;
    /// <summary>
    /// Set to true by CheckViewState when it queues the box or key info popup.
    /// </summary>
    public bool showBoxCreate;
    public bool showKeyCreate;

    /// <summary>
    /// Each property below pairs a field with a DB key and writes on every set. Loading in Init
    /// goes through the setters, so values just read are written straight back.
    /// </summary>
    public DateTime UserOpenDate
    {
        get
        {
            return userOpenDate;
        }
        set
        {
            userOpenDate = value;
            DB.SetDateTime(Key_User_Open_Date,userOpenDate);
        }
    }

    public ChasingState State
    {
        get
        {
            return state;
        }
        // Private setter, so the chase state only changes through the methods of this class.
        private set
        {
            state = value;
            DB.SetInt(Key_User_Chasing_State,state.ToInt());
        }
    }

    public ChasingViewState ViewState
    {
        get
        {
            return viewState;
        }
        private set
        {
            viewState = value;
            DB.SetInt(Key_Chasing_View_State,viewState.ToInt());
        }
    }

    public DateTime LastStartDate
    {
        get
        {
            return lastStartDate;
        }
        set
        {
            lastStartDate = value;
            DB.SetDateTime(Key_Last_Start_Date,lastStartDate);
        }
    }

    public int StartStageId
    {
        get
        {
            return startStageId;
        }
        set
        {
            startStageId = value;
            DB.SetInt(Key_Start_Chasing_Stage,startStageId);
        }
    }

    public int KeyGenerateTimes
    {
        get
        {
            return keyGenerateTimes;
        }
        set
        {
            keyGenerateTimes = value;
            DB.SetInt(Key_Key_Generate_Times,keyGenerateTimes);
        }
    }

    public DateTime StartLimitDate
    {
        get
        {
            return startLimitDate;
        }
        set
        {
            startLimitDate = value;
            DB.SetDateTime(Key_Start_Limit_Date,startLimitDate);
        }
    }

    public bool IsHadBox
    {
        get
        {
            return isHadBox;
        }
        set
        {
            isHadBox = value;
            DB.SetInt(Key_Chasing_Had_Box,isHadBox ? 1 : 0);
        }
    }
    
    public int NewStageInChasing
    {
        get
        {
            return newStageInChasing;
        }
        set
        {
            newStageInChasing = value;
            DB.SetInt(Key_New_Stage_In_Chasing,newStageInChasing);
        }
    }

    /// <summary>
    /// Instance must be nulled first, or the constructor's singleton check throws. The new object
    /// registers itself and re-reads everything from DB; nothing is carried over from the old one.
    /// </summary>
    public override void Reload()
    {
        Instance = null;
        new ChasingManager();
    }

    public ChasingManager(){
        if(Instance == null){
            Instance = this;
            Init();
        }
        else{
            throw new System.Exception();
        }
    }

    /// <summary>
    /// If the feature switch is off, nothing is loaded and chasingConfig stays unset. The config
    /// must load before CheckActive, which reads levels and dates from it.
    /// </summary>
    private void Init()
    {
        if (!GameEnviroment.Instance.OpenChasing)
        {
            isActive = false;
            return;
        }
        chasingConfig = LoadChasingConfig();
        CheckActive();
        if(isActive)
        {
            // Defaults to today when no date is stored, so a first run takes the load branch and
            // reads stored defaults.
            LastStartDate = DB.GetDateTime(Key_Last_Start_Date,GlobalVars.TimeNow.Date);
            // Stored dates are date-only, so equality here means the same calendar day as the last
            // start.
            if(GlobalVars.TimeNow.Date.CompareTo(LastStartDate) == 0)
            {
                State = (ChasingState)DB.GetInt(Key_User_Chasing_State,0);
                ViewState = (ChasingViewState)DB.GetInt(Key_Chasing_View_State,0);
                StartStageId = DB.GetInt(Key_Start_Chasing_Stage);
                KeyGenerateTimes = DB.GetInt(Key_Key_Generate_Times);
                StartLimitDate = DB.GetDateTime(Key_Start_Limit_Date,DateTime.MinValue);
                IsHadBox = DB.GetInt(Key_Chasing_Had_Box,0) > 0 ? true : false;
                NewStageInChasing = DB.GetInt(Key_New_Stage_In_Chasing,0);
                // CheckActive ran before this state was loaded: the key and pending popups are
                // checked on it now.
                CheckKeyActive();
                CheckViewState();
            }
            else
            {
                // A new day: every field returns to its start value and today becomes the start
                // date, so chase progress lasts one day.
                State = ChasingState.UnStart;
                ViewState = ChasingViewState.None;
                StartStageId = 0;
                LastStartDate = GlobalVars.TimeNow.Date;
                KeyGenerateTimes = 0;
                StartLimitDate = DateTime.MinValue;
                IsHadBox = false;
                NewStageInChasing = 0;
            }
        }
        else
        {
            // Deleting the date key makes this cleanup run only once per inactive period. The
            // setters then overwrite the other stored values with defaults.
            if(DB.HasKey(Key_Last_Start_Date))
            {
                DB.DeleteKey(Key_Last_Start_Date);
                State = ChasingState.UnStart;
                ViewState = ChasingViewState.None;
                StartStageId = 0;
                KeyGenerateTimes = 0;
                StartLimitDate = DateTime.MinValue;
                IsHadBox = false;
                NewStageInChasing = 0;
            }
        }
    }
    

    /// <summary>
    /// The checks run in order: feature switch, stage range, event countdown, weekday.
    /// GetActivityCountDown also records the player's first open date as a side effect. For
    /// example, StageAvailableCount 40 with openLevel 50 gives inactive. When active, key expiry
    /// and pending popups are processed straight away.
    /// </summary>
    public void CheckActive()
    {
        if (!GameEnviroment.Instance.OpenChasing)
        {
            isActive = false;
            return;
        }
        if(LocalUser.Current.StageAvailableCount < chasingConfig.openLevel
        || LocalUser.Current.StageAvailableCount > chasingConfig.closeLevel
        || GetActivityCountDown().CompareTo(TimeSpan.Zero) == 0)
        {
            isActive = false;return;
        }
        int weekDay = (int)GlobalVars.TimeNow.DayOfWeek;
        // DayOfWeek gives Sunday as 0. Mapping it to 7 makes the 1..4 range mean Monday to
        // Thursday, so Friday (5) is rejected.
        if(weekDay == 0) weekDay = 7;
        if(weekDay < OpenWeekDay || weekDay > CloseWeekDay)
        {
            isActive = false;return;
        }
        isActive = true;
        CheckKeyActive();
        CheckViewState();
    }

    /// <summary>
    /// Runs the same day-change reset as Init, for use after start-up. It does not re-evaluate
    /// isActive.
    /// </summary>
    public void RefreshChasingData()
    {
        LastStartDate = DB.GetDateTime(Key_Last_Start_Date,GlobalVars.TimeNow.Date);
        if(GlobalVars.TimeNow.Date.CompareTo(LastStartDate) != 0)
        {
            State = ChasingState.UnStart;
            ViewState = ChasingViewState.None;
            StartStageId = 0;
            LastStartDate = GlobalVars.TimeNow.Date;
            KeyGenerateTimes = 0;
            StartLimitDate = DateTime.MinValue;
            IsHadBox = false;
            NewStageInChasing = 0;
        }
    }

    /// <summary>
    /// Each player gets an event of the configured window's length, starting when first seen inside
    /// the window, so it can run past the global close date. For example, a window from Dec 20 to
    /// Jan 5 lasts 16 days; a player first seen Dec 30 at 10:00 runs until Jan 15 at 10:00. Outside
    /// the window, with no stored date, the result is Zero.
    /// </summary>
    public TimeSpan GetActivityCountDown()
    {
        if(DB.HasKey(Key_User_Open_Date))
        {
            UserOpenDate = DB.GetDateTime(Key_User_Open_Date,GlobalVars.TimeNow);
        }
        else
        {
            if(GlobalVars.TimeNow.CompareTo(chasingConfig.openDate) < 0 || GlobalVars.TimeNow.CompareTo(chasingConfig.closeDate) > 0)
            {
                return TimeSpan.Zero;
            }
            else
            {
                // The current time, including time of day, is stored through the setter, which
                // fixes this player's start.
                UserOpenDate = GlobalVars.TimeNow;
            }
        }
        DateTime endDate = UserOpenDate + (chasingConfig.closeDate - chasingConfig.openDate);
        // On expiry, the stored open date is deleted and Zero returned, which CheckActive reads as
        // inactive.
        if((endDate - GlobalVars.TimeNow).TotalSeconds < 0)
        {
            DB.DeleteKey(Key_User_Open_Date);
            return TimeSpan.Zero;
        }
        return endDate - GlobalVars.TimeNow;
    }

    public void ChangeStateWhenWin(int stageId)
    {
        // Only wins in normal mode count, and only on the stage equal to StageAvailableCount.
        if(isActive && GlobalVars.CurAppFlow == TAppFlow.GameMode_Normal && stageId == LocalUser.Current.StageAvailableCount)
        {
            switch(State)
            {
                case ChasingState.UnStart:
                    // A first chase starts from this stage; the box lies rewardInterval stages
                    // later.
                    if (!IsHadBox)
                    {
                        State = ChasingState.StartChasing;
                        ViewState = ChasingViewState.StartChasing;
                        StartStageId = stageId;
                        NewStageInChasing = 0;
                    }
                    else
                    {
                        // A box was already found and the key expired back to UnStart. Wins are
                        // counted toward re-arming a key at this stage, with no popup since
                        // ViewState is left unchanged.
                        NewStageInChasing++;
                        if(NewStageInChasing == KeyActiveNeedStage)
                        {
                            State = ChasingState.GetBox;
                            StartStageId = stageId;
                            NewStageInChasing = 0;
                            SetKeyActive(true);
                        }
                    }
                break;
                case ChasingState.StartChasing:
                    // The win on the stage just before the box stage claims the box. For example,
                    // start 10 with rewardInterval 5 puts the box at 15, and winning 14 moves the
                    // state to GetBox.
                    if(stageId >= GetBoxStageId() - 1)
                    {
                        State = ChasingState.GetBox;
                        ViewState = ChasingViewState.GetBox;
                        IsHadBox = true;
                        SetKeyActive(true);
                    }
                break;
                case ChasingState.GetBox:
                    // The key must still be live. Winning the stage before the key stage reaches
                    // it: start 10, reward 5, key 3 with one key used gives key stage 18, reached
                    // by winning 17.
                    if(GetKeyActiveCountDown().CompareTo(TimeSpan.Zero) != 0 && stageId >= GetKeyStageId() - 1)
                    {
                        State = ChasingState.GetKey;
                        ViewState = ChasingViewState.GetKey;
                    }
                break;
                default:
                break;
            }
        }
    }

    /// <summary>
    /// Consumes a pending ViewState once: the matching window is queued on the map and the state is
    /// reset to None. Returns whether anything was queued. While inactive it returns false and
    /// leaves the pending state in place.
    /// </summary>
    public bool CheckViewState()
    {
        if(isActive)
        {
            switch(ViewState)
            {
                case ChasingViewState.StartChasing:
                showBoxCreate = true;
                MapPopManager.SetPopWindowInMap(UIWindowManager.Singleton.GetUIWindow<UIChasingInfo>(),5);
                ViewState = ChasingViewState.None;
                return true;
                case ChasingViewState.GetBox:
                showKeyCreate = true;
                MapPopManager.SetPopWindowInMap(UIWindowManager.Singleton.GetUIWindow<UIChasingInfo>(),5);
                ViewState = ChasingViewState.None;
                GA_Wrapper.AddDesignEvent("reindeer:find_chest",null);
                AnalyticsEvent.Custom("reindeer:find_chest");
                return true;
                case ChasingViewState.GetKey:
                MapPopManager.SetPopWindowInMap(UIWindowManager.Singleton.GetUIWindow<UIChasingReward>(),5);
                ViewState = ChasingViewState.None;
                return true;
                case ChasingViewState.KeyDestroy:
                MapPopManager.SetPopWindowInMap(UIWindowManager.Singleton.GetUIWindow<UIChasingInfo>(),5);
                if(MapController.Instance != null)
                {
                    MapController.Instance.RefreshChasingIcon();
                }
                ViewState = ChasingViewState.None;
                return true;
            }
        }
        return false;
    }

    public bool CheckIsBoxStage(int stageId)
    {
        // True only for the current box stage that has not yet been passed.
        if(stageId >= LocalUser.Current.StageAvailableCount && stageId == GetBoxStageId())
        {
            return true;
        }
        return false;
    }

    public bool CheckIsKeyStage(int stageId)
    {
        if(stageId >= LocalUser.Current.StageAvailableCount && stageId == GetKeyStageId())
        {
            return true;
        }
        return false;
    }

    public bool IsFinishOrFail()
    {
        return State == ChasingState.Finish || State == ChasingState.Fail;
    }

    public bool ShouldShowBox()
    {
        // Relies on enum order: StartChasing is the only state between UnStart and GetBox.
        if(State > ChasingState.UnStart && State < ChasingState.GetBox)
        {
            return true;
        }
        return false;
    }

    public bool ShouldShowKey()
    {
        if(State == ChasingState.GetBox)
        {
            return true;
        }
        return false;
    }

    public int GetBoxStageId()
    {
        return StartStageId + chasingConfig.rewardInterval;
    }

    public int GetKeyStageId()
    {
        // The first key counts from the chase start past the box. Later keys count keyInterval
        // from StartStageId, which the re-arm branch moved to the re-arming stage. For example,
        // start 10 with reward 5 and key 3 gives 18; a re-arm at stage 30 gives 33.
        if(KeyGenerateTimes <= 1)
        {
            return StartStageId + chasingConfig.rewardInterval + chasingConfig.keyInterval;
        }
        return StartStageId + chasingConfig.keyInterval;
    }

    public TimeSpan GetKeyActiveCountDown()
    {
        // The key is live until StartLimitDate plus activeLimit minutes, and Zero means expired.
        // For example, armed at 12:00 with a limit of 30 ends at 12:30, so at 12:10 the result is
        // 20 minutes. A StartLimitDate of MinValue gives Zero.
        if(StartLimitDate.AddMinutes(chasingConfig.activeLimit).CompareTo(GlobalVars.TimeNow) <= 0)
        {
            return TimeSpan.Zero;
        }
        TimeSpan resultTime = StartLimitDate.AddMinutes(chasingConfig.activeLimit) - GlobalVars.TimeNow;
        if(resultTime.CompareTo(TimeSpan.Zero) <= 0)
        {
            return TimeSpan.Zero;
        }
        return resultTime;
    }

    /// <summary>
    /// The parameter hides the isActive field. Arming counts one more key and starts the timer now;
    /// disarming clears the timer start.
    /// </summary>
    public void SetKeyActive(bool isActive)
    {
        if(isActive)
        {
            KeyGenerateTimes++;
            StartLimitDate = GlobalVars.TimeNow;
        }
        else
        {
            StartLimitDate = DateTime.MinValue;
        }
    }

    /// <summary>
    /// Returns all fixed rewards plus one entry picked from randomRewards. Each call picks again,
    /// so two calls can differ.
    /// </summary>
    public List<GameRewards.RewardValue> GetRewardItems()
    {
        var rewardItems = new List<GameRewards.RewardValue>();
        rewardItems.AddRange(chasingConfig.rewards.Items);
        var rand = new MyRandom();
        rewardItems.Add(chasingConfig.randomRewards.Items[rand.Next(0,chasingConfig.randomRewards.Items.Count)]);
        return rewardItems;
    }

    /// <summary>
    /// Gold goes to coins, the infinite heart starts a free-heart timer, and a timed eat-color item
    /// gets a time limit; other items go to inventory. Other reward types are skipped. The chase is
    /// marked Finish whatever the list held.
    /// </summary>
    public void SendRewards(List<GameRewards.RewardValue> rewards)
    {
        for(int i=0;i<rewards.Count;i++)
        {
            if(rewards[i].Type == GameRewardType.Gold)
            {
                PaymentManager.GetInstance().AddCoins(rewards[i].Value, true);
            }
            else if(rewards[i].Type == GameRewardType.Item)
            {
                if(rewards[i].ItemId == PurchasedItem.Item_InfiniteHeart)
                {
                    HeartManager.StartFreeHeart(rewards[i].TimeLimit);
                }
                else if(rewards[i].ItemId == PurchasedItem.ItemPreGame_AddEatColor && rewards[i].TimeLimit > 0)
                {
                    ItemTimeLimitManager.Instance.SetItemTimeLimit(rewards[i].ItemId,rewards[i].TimeLimit);
                }
                else
                {
                    GameUserItemManager.Instance.AddItem(rewards[i].ItemId,rewards[i].Value,rewards[i].TimeLimit);
                }
            }
        }
        State = ChasingState.Finish;
        ViewState = ChasingViewState.None;
        GA_Wrapper.AddDesignEvent("reindeer:find_reindeer",null);
        AnalyticsEvent.Custom("reindeer:find_reindeer");
    }

    /// <summary>
    /// Acts only when a box is owned and the state is GetBox. On expiry it either returns to
    /// UnStart, where the re-arm counting in ChangeStateWhenWin applies, or fails for the day. Both
    /// paths queue the KeyDestroy popup.
    /// </summary>
    public void CheckKeyActive()
    {
        if(isActive && IsHadBox && State == ChasingState.GetBox)
        {
            if(GetKeyActiveCountDown().CompareTo(TimeSpan.Zero) == 0)
            {
                if(KeyGenerateTimes < DailyChasingTimes)
                {
                    State = ChasingState.UnStart;
                    ViewState = ChasingViewState.KeyDestroy;
                    GA_Wrapper.AddDesignEvent("reindeer:reset_count",null);
                    AnalyticsEvent.Custom("reindeer:reset_count");
                }
                else
                {
                    State = ChasingState.Fail;
                    ViewState = ChasingViewState.KeyDestroy;
                }
            }
        }
    }

    #region private function

    /// <summary>
    /// Stored in DB as ints, and ShouldShowBox compares by order, so members must not be reordered.
    /// </summary>
    public enum ChasingState
    {
        UnStart = 0,
        StartChasing,
        GetBox,
        GetKey,
        Finish,
        Fail
    }

    public enum ChasingViewState
    {
        None = 0,
        StartChasing,
        GetBox,
        GetKey,
        KeyDestroy
    }

    /// <summary>
    /// Reads only the first row of the text table, with cells split on tab or space. Column 0 is
    /// the open date and column 1 the close date, both as month-day. Columns 2, 4, 5 and 6 hold the
    /// open level, active minutes, reward interval and key interval; columns 7 and 8 hold fixed and
    /// random rewards. Column 3 is not read. An empty file returns null.
    /// </summary>
    private ChasingConfig LoadChasingConfig()
    {
        ChasingConfig config = null;
        ConfigOperator opr = new ConfigOperator();
        string data = ResourceManager.Singleton.LoadTextFile("ChasingConfig");
        if(!string.IsNullOrEmpty(data))
        {
            config = new ChasingConfig();
            var records = opr.ReadTextTable(data, new string[]{"\t"," "});
            string[] strDateArray = records[0][0].Split('-');
            // Dates are built in the current year. A close month earlier than the open month is
            // treated as falling in the next year, so Dec 20 to Jan 5 still works; by the close
            // month, the span began in the year before.
            config.openDate = new DateTime(GlobalVars.TimeNow.Year, Convert.ToInt32(strDateArray[0]), Convert.ToInt32(strDateArray[1]));
            string[] strDateArrayClose = records[0][1].Split('-');
            // Example with open 12-20 and close 1-5: in January the window is last Dec 20 to this
            // Jan 5; in any later month it is this Dec 20 to next Jan 5.
            if(Convert.ToInt32(strDateArray[0]) > Convert.ToInt32(strDateArrayClose[0]))
            {
                config.closeDate = new DateTime(GlobalVars.TimeNow.Year + 1, Convert.ToInt32(strDateArrayClose[0]), Convert.ToInt32(strDateArrayClose[1]));
                if(GlobalVars.TimeNow.Month <= Convert.ToInt32(strDateArrayClose[0]))
                {
                    config.openDate = config.openDate.AddYears(-1);
                    config.closeDate = config.closeDate.AddYears(-1);
                }
            }
            else
            {
                config.closeDate = new DateTime(GlobalVars.TimeNow.Year, Convert.ToInt32(strDateArrayClose[0]), Convert.ToInt32(strDateArrayClose[1]));
            }
            config.openLevel = Convert.ToInt32(records[0][2]);
            // Not read from the file: the close level is always the total stage count minus 30.
            config.closeLevel = CapsConfig.TotalStageCount - 30;
            config.activeLimit = Convert.ToInt32(records[0][4]);
            config.rewardInterval = Convert.ToInt32(records[0][5]);
            config.keyInterval = Convert.ToInt32(records[0][6]);
            config.rewards = CapsConfig.TranslateStrToRewards(records[0][7]);
            config.randomRewards = CapsConfig.TranslateStrToRewards(records[0][8]);
        }
        return config;
    }

    public class ChasingConfig
    {
        public DateTime openDate;
        public DateTime closeDate;
        public int openLevel;
        public int closeLevel;
        public int activeLimit;
        public int rewardInterval;
        public int keyInterval;
        public GameRewards rewards;
        public GameRewards randomRewards;
    }

    #endregion
}
