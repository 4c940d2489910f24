/*
 * Runs the festival feature as a singleton. It owns the Halloween and Christmas activities and
 * exposes whichever one CurrentType selects. Queries are forwarded to that activity, and neutral
 * values are returned when none is current. It also parses each activity's tab- or space-separated
 * config tables and sends festival events to both GameAnalytics and Unity Analytics. Instance is
 * set before Init builds the activities, because the activity constructors call back into
 * Instance.LoadActivityConfig.
 */
using GameAnalyticsSDK.Wrapper;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using Object = UnityEngine.Object;

public class FestivalManager : BaseManager
{
    public const string Key_First_Enter_Festival = "Key_First_Enter_Festival";

    public FestivalActivity halloweenActivity;
    public FestivalActivity christmasActivity;

    public bool isFestivalMode;

    public bool isLevelUp;

    public bool isSeeReward;

    public FestivalManager()
    {
        if (Instance == null)
        {
            Instance = this;
            Init();
        }
        else
        {
            // A second construction while an instance exists is rejected; Reload clears Instance
            // first.
            throw new Exception();
        }
    }

    public static FestivalManager Instance { get; private set; }

    public FestivalActivity CurrentActivity
    {
        get
        {
            if (CurrentType == FestivalType.Halloween)
                return halloweenActivity;
            else if (CurrentType == FestivalType.Christmas)
                return christmasActivity;
            // Any type other than Halloween or Christmas yields no activity, so the forwarding
            // methods below fall back to their defaults.
            return null;
        }
    }
    public FestivalType CurrentType { get; private set; }

    public override void Reload()
    {
        Instance = null;
        // The constructor assigns the new object to Instance, so the result needs no variable.
        new FestivalManager();
    }

    private void Init()
    {
        halloweenActivity = new HalloweenActivity();
        christmasActivity = new ChristmasActivity();
    }

    public void SetCurrentActivity(FestivalType type)
    {
        // Runs only on a change. Selecting one festival switches off the other's open flag in
        // GameEnviroment.
        if(CurrentType != type)
        {
            CurrentType = type;

            switch (type)
            {
                case FestivalType.Halloween:
                    GameEnviroment.Instance.OpenChristmas = false;
                    break;
                case FestivalType.Christmas:
                    GameEnviroment.Instance.OpenHalloween = false;
                    break;
            }
        }
    }

    public void LoginPush()
    {
        // IsGetAllReward reads CurrentActivity, so both checks use the reward state of whichever
        // festival is current.
        if (halloweenActivity.IsActive && !IsGetAllReward())
        {

            // Queues the push window for the map with the value 5 and logs the appearance to both
            // analytics services.
            MapPopManager.SetPopWindowInMap(UIWindowManager.Singleton.GetUIWindow<UIHalloweenPush>(), 5);
            GA_Wrapper.AddDesignEvent("halloweenevents:halloween_emerge");
            AnalyticsEvent.Custom("halloweenevents:halloween_emerge");
        }
        if(christmasActivity.IsActive && !IsGetAllReward())
        {
            MapPopManager.SetPopWindowInMap(UIWindowManager.Singleton.GetUIWindow<UIChristmasPush>(), 5);
            GA_Wrapper.AddDesignEvent("christmas:christmas_pop");
            AnalyticsEvent.Custom("christmas:christmas_pop");
        }
    }

    public int GetActivityEnergy()
    {
        if (CurrentActivity == null)
            return 0;
        return CurrentActivity.GetActivityEnergy();
    }

    public TimeSpan GetActivityTime()
    {
        if (CurrentActivity == null)
            return TimeSpan.Zero;
        return CurrentActivity.GetActivityCountDown();
    }

    public int GetCurrentStageId()
    {
        if (CurrentActivity == null)
            return -1;
        return CurrentActivity.currentStageId;
    }

    public bool IsGetAllReward()
    {
        if (CurrentActivity == null)
            return false;
        return CurrentActivity.IsGetAllReward();
    }

    public void LevelFail()
    {
        if (CurrentActivity == null)
            return;
        CurrentActivity.LevelFail();
    }

    public void AllLevelFinished()
    {
        if (CurrentActivity != null)
            CurrentActivity.AllLevelFinished();
    }

    public void ShowFestivalMap()
    {
        if (CurrentActivity == null)
            return;
        // Outside the map, switch the flow to the map first and then open the festival map.
        if (GlobalVars.CurAppFlow != TAppFlow.Map)
        {
            GlobalVars.GotoMap();
            CurrentActivity.ShowFestivalMap();
        }
        else
        {
            // Already on the map, the festival map opens behind the loading screen, which is
            // hidden 0.2 s later.
            UILoading.ShowLoading(delegate
            {
                CurrentActivity.ShowFestivalMap();
                Timer.AddDelayFunc(0.2f, delegate
                {
                    UILoading.HideLoading(null);
                });
            }, 0f, null);
        }
    }

    public void CloseFestivalMap()
    {
        if (CurrentActivity == null)
            return;
        switch (CurrentType)
        {
            case FestivalType.Halloween:
                UIWindowManager.Singleton.GetUIWindow<UIHalloweenMap>().HideWindow(true);
                break;
            case FestivalType.Christmas:
                UIWindowManager.Singleton.GetUIWindow<UIChristmasMap>().HideWindow(true);
                break;
        }
    }
    
    /// <summary>
    /// Only the first table row is read. Columns hold: name, unlock level, start and end as
    /// month/day, stage table path, map table path, energy cap, interval, price, reward table path.
    /// An empty or missing file leaves the activity unchanged.
    /// </summary>
    public void LoadActivityConfig(string path, FestivalActivity activity)
    {
        //读文件并存入活动详细数据

        ConfigOperator configOperator = new ConfigOperator();
        string config = ResourceManager.Singleton.LoadTextFile(path);
        if (!string.IsNullOrEmpty(config))
        {
            List<string[]> config0 = configOperator.ReadTextTable(config, new string[] { "\t", " " });
            string[] line0 = config0[0];

            //活动信息
            activity.festivalName = line0[0];
            activity.openLevel = Convert.ToInt32(line0[1]);
            string[] time0 = line0[2].Split('/');
            // Dates carry no year; the current local year is used.
            activity.startDate = new DateTime(GlobalVars.TimeNow.Year, Convert.ToInt32(time0[0]), Convert.ToInt32(time0[1]));
            string[] time1 = line0[3].Split('/');
            // An end month earlier than the start month means the event spans New Year, so 12/20
            // to 1/5 puts the end date in the following year.
            if (Convert.ToInt32(time0[0]) > Convert.ToInt32(time1[0]))
            {
                activity.endDate = new DateTime(GlobalVars.TimeNow.Year + 1, Convert.ToInt32(time1[0]), Convert.ToInt32(time1[1]));
            }
            else
            {
                activity.endDate = new DateTime(GlobalVars.TimeNow.Year, Convert.ToInt32(time1[0]), Convert.ToInt32(time1[1]));
            }
            activity.stageTable = line0[4];
            activity.mapTable = line0[5];
            //活动体力
            activity.energy = new FestivalEnergy(activity.festivalName, Convert.ToInt32(line0[6]), Convert.ToInt32(line0[7]), Convert.ToInt32(line0[8]));
            activity.rewardTable = line0[9];

            activity.stages = LoadActivityStages(activity.stageTable, configOperator);

            activity.maps = LoadActivityMaps(activity.mapTable, configOperator);

            activity.rewards = LoadActivityRewards(activity.rewardTable, configOperator, activity.festivalName);
        }
    }

    /// <summary>
    /// Each row gives an integer in column 0 and a reward string in column 1 parsed by CapsConfig.
    /// Returns null when the file is empty.
    /// </summary>
    public List<FestivalReward> LoadActivityRewards(string path, ConfigOperator config, string festivalName)
    {
        string fileContent = ResourceManager.Singleton.LoadTextFile(path);
        if (!string.IsNullOrEmpty(fileContent))
        {
            List<FestivalReward> rewards = new List<FestivalReward>();
            List<string[]> contentItems = config.ReadTextTable(fileContent, new string[] { "\t", " " });
            for(int i = 0;i < contentItems.Count; i++)
            {
                rewards.Add(new FestivalReward(festivalName, Convert.ToInt32(contentItems[i][0]), CapsConfig.TranslateStrToRewards(contentItems[i][1])));
            }
            return rewards;
        }
        return null;
    }
   
    private List<FestivalMap> LoadActivityMaps(string path, ConfigOperator config)
    {
        string fileContent = ResourceManager.Singleton.LoadTextFile(path);
        if (!string.IsNullOrEmpty(fileContent))
        {
            List<FestivalMap> mapSettings = new List<FestivalMap>();
            List<string[]> contentItems = config.ReadTextTable(fileContent,new string[] { "\t", " " });
            for (int i = 0; i < contentItems.Count; i++)
            {
                // Each row holds two integers; extra columns are ignored.
                mapSettings.Add(new FestivalMap(Convert.ToInt32(contentItems[i][0]), Convert.ToInt32(contentItems[i][1])));
            }
            return mapSettings;
        }
        return null;
    }

    /// <summary>
    /// Row order sets the stage index. Column 0 is ignored and column 1 is split on '/' into that
    /// stage's entries; HalloweenActivity reads entry 0. Returns null when the file is empty.
    /// </summary>
    private List<List<string>> LoadActivityStages(string path, ConfigOperator config)
    {
        string fileContent = ResourceManager.Singleton.LoadTextFile(path);
        if (!string.IsNullOrEmpty(fileContent))
        {
            List<List<string>> stages = new List<List<string>>();
            List<string[]> contentItems = config.ReadTextTable(fileContent, new string[] { "\t", " " });
            for(int i=0;i < contentItems.Count; i++)
            {
                List<string> stage = new List<string>();
                string[] stageDetail = contentItems[i][1].Split('/');
                for (var j = 0; j < stageDetail.Length; j++)
                    stage.Add(stageDetail[j]);
                stages.Add(stage);
            }
            return stages;
        }
        return null;
    }

    public void FirstEnterAnalytics()
    {
        if (CurrentActivity == null)
            return;
        // Fires once per festival name, only while the current stage is 1. The marker key is
        // written afterwards to prevent repeats.
        if (!DB.HasKey(Key_First_Enter_Festival + CurrentActivity.festivalName) && GetCurrentStageId() == 1)
        {
            if (CurrentType == FestivalType.Halloween)
            {
                GA_Wrapper.AddDesignEvent("halloweenevents:halloween_player");
                AnalyticsEvent.Custom("halloweenevents:halloween_player");
            }
            else if (CurrentType == FestivalType.Christmas)
            {
                GA_Wrapper.AddDesignEvent("christmas:christmas_joinin");
                AnalyticsEvent.Custom("christmas:christmas_joinin");
            }
            DB.SetInt(Key_First_Enter_Festival + CurrentActivity.festivalName, 1);
        }
    }

    public void LevelPassAnalytics()
    {
        // Uses Halloween event names whatever festival is current.
        if (GetCurrentStageId() == 5)
        {
            GA_Wrapper.AddDesignEvent("halloweenevents:5levelpass");
            AnalyticsEvent.Custom("halloweenevents:5levelpass");
        }
        else if (GetCurrentStageId() == 10)
        {
            GA_Wrapper.AddDesignEvent("halloweenevents:10levelpass");
            AnalyticsEvent.Custom("halloweenevents:10levelpass");
        }
    }

    public void CoinConsumeAnalytics(int coin)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();
        param.Add("coin", coin);
        if (CurrentType == FestivalType.Halloween)
        {
            // GameAnalytics gets the coin amount as the event value; Unity Analytics gets it in a
            // parameter dictionary.
            GA_Wrapper.AddDesignEvent("halloweenevents:coin_consume:", coin);
            AnalyticsEvent.Custom("halloweenevents:coin_consume", param);
        }
        else if(CurrentType == FestivalType.Christmas)
        {
            GA_Wrapper.AddDesignEvent("christmas:christmas_coins:", coin);
            AnalyticsEvent.Custom("christmas:christmas_coins", param);
        }
    }

    public void ItemConsumeAnalytics()
    {
        GA_Wrapper.AddDesignEvent("halloweenevents:item_consume");
        AnalyticsEvent.Custom("halloweenevents:item_consume");
    }

    public void PurchaseAnalytics(float price)
    {
        // The price is appended to the event name, so each price point logs as a separate event.
        GA_Wrapper.AddDesignEvent("halloweenevents:purchase_halloween:" + price);
        AnalyticsEvent.Custom("halloweenevents:purchase_halloween:" + price);
    }
}
