using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The riddle stages: each has three sub-levels whose stars open a timed reward box.
/// </summary>
public class RiddleManager
{
    /// <summary>The state of a riddle stage's box; UIRiddle relies on this order.</summary>
    public enum LevelState
    {
        /// <summary>The stage has no box.</summary>
        EMPTY,
        /// <summary>Sub-levels or stars are still missing.</summary>
        LOCKED,
        CAN_OPEN,
        OPENING,
        CAN_GET,
        COMPLETE,
    }

    /// <summary>The kinds of reward box; a name is part of the box's sprite names.</summary>
    public enum RiddleBoxType
    {
        None,
        Wood,
        Gold,
    }

    public const string Key_Box_Open_Time = "RiddleBoxOpenTime";
    public const string Key_Box_Taken = "RiddleBoxTaken";

    public static RiddleManager Singleton;

    /// <summary>The riddle stages from the riddle table.</summary>
    public static List<RiddleData> m_datas = new List<RiddleData>();

    /// <summary>Called with the sub-level (1 to 3) just passed.</summary>
    public Action<int> OnPassCurrentLevel;

    private int m_subLevel;

    public RiddleManager()
    {
        Singleton = this;
        m_datas = new ConfigOperator().ReadTextTable(ResourceManager.Singleton.LoadTextFile("RiddleStage"), new[] { "\t", " " })
            .Select(row => new RiddleData
            {
                unlockStage = row[0].ToInt(),
                subStages = row[1].Split('/').Select(s => s.ToInt()).ToArray(),
                boxType = (RiddleBoxType)Enum.Parse(typeof(RiddleBoxType), row[2]),
                boxRewards = row[2] == "None" ? new GameRewards() : CapsConfig.TranslateStrToRewards(row[3]),
                boxTime = row[4].ToInt(),
            }).ToList();
    }

    /// <summary>The riddle stage being shown or played, from 1.</summary>
    public int CurStageNum { get; set; }

    /// <summary>The finished stage count at which a riddle stage opens; 0 below the first.</summary>
    public int GetOpenStage(int riddleIndex)
    {
        return riddleIndex < 1 ? 0 : m_datas[riddleIndex - 1].unlockStage;
    }

    /// <summary>Whether an open riddle stage has a box to open or to take.</summary>
    public bool HasAvailableBox()
    {
        for (int stage = 1; stage <= m_datas.Count && GetOpenStage(stage) <= LocalUser.Current.FinishedStageCount; stage++)
        {
            LevelState state = GetLevelState(stage);
            if (state == LevelState.CAN_OPEN || state == LevelState.CAN_GET)
            {
                return true;
            }
        }
        return false;
    }

    public int GetRiddleTotoalCount()
    {
        return m_datas.Count;
    }

    public int GetCurrentRiddleId()
    {
        return CurStageNum;
    }

    public LevelState GetLevelState(int stage)
    {
        if (m_datas[stage - 1].boxType == RiddleBoxType.None)
        {
            return LevelState.EMPTY;
        }
        if (DB.HasKey(Key_Box_Taken + stage))
        {
            return LevelState.COMPLETE;
        }
        if (DB.HasKey(Key_Box_Open_Time + stage))
        {
            return GetLeftTime(stage) > 0 ? LevelState.OPENING : LevelState.CAN_GET;
        }
        return LocalUser.Current.RiddleProgress[stage - 1] >= 3 && LocalUser.Current.TotalStar >= GetTotalStar(stage)
            ? LevelState.CAN_OPEN : LevelState.LOCKED;
    }

    /// <summary>
    /// The stars that open the current stage's box: three for each stage up to its unlock stage and
    /// nine for each riddle stage up to it.
    /// </summary>
    public int GetTotalStar()
    {
        return GetTotalStar(CurStageNum);
    }

    private int GetTotalStar(int stage)
    {
        return m_datas[stage - 1].unlockStage * 3 + stage * 9;
    }

    /// <summary>The stars of the current stage's sub-level (1 to 3); 0 if not passed.</summary>
    public int GetCurStageStar(int subLevel)
    {
        return LocalUser.Current.RiddleStars[(CurStageNum - 1) * 3 + subLevel - 1];
    }

    public void GetSubLevelStar(int stage, out int star1, out int star2, out int star3)
    {
        int[] stars = LocalUser.Current.RiddleStars;
        star1 = stars[(stage - 1) * 3];
        star2 = stars[(stage - 1) * 3 + 1];
        star3 = stars[(stage - 1) * 3 + 2];
    }

    /// <summary>Seconds left until the opening box can be taken.</summary>
    public int GetCountDownLeftTime()
    {
        return GetLeftTime(CurStageNum);
    }

    private int GetLeftTime(int stage)
    {
        double passed = (GlobalVars.TimeUtcNow - new DateTime(DB.GetLong(Key_Box_Open_Time + stage, GlobalVars.TimeUtcNow.Ticks))).TotalSeconds;
        return Math.Max(0, (int)Math.Ceiling(m_datas[stage - 1].boxTime - passed));
    }

    public int GetCurStageTotalCountDown()
    {
        return m_datas[CurStageNum - 1].boxTime;
    }

    /// <summary>Picks the sub-level (1 to 3) of the current stage as the stage to play next.</summary>
    public void EnterSubLevel(int subLevel)
    {
        m_subLevel = subLevel;
        GlobalVars.CurStageNum = m_datas[CurStageNum - 1].subStages[subLevel - 1];
    }

    /// <summary>The test mode passes a sub-level at once; it is on only with the developer mode.</summary>
    public bool IsTestMode()
    {
        return GameEnviroment.Instance.OpenDevModeOnMobile;
    }

    /// <summary>The entered sub-level is won: its best stars are kept and the next sub-level opens.</summary>
    public void PassCurrentSubLevel(int stars, int score)
    {
        LocalUser user = LocalUser.Current;
        int pos = (CurStageNum - 1) * 3 + m_subLevel - 1;
        if (stars > user.RiddleStars[pos])
        {
            user.RiddleStars[pos] = stars;
        }
        user.RiddleProgress[CurStageNum - 1] = Math.Max(user.RiddleProgress[CurStageNum - 1], m_subLevel);
        DB.SetIntArray("RiddleStars", user.RiddleStars);
        DB.SetIntArray("RiddleProgress", user.RiddleProgress);
        MissionManager.Instance.AddProgress(MissionManager.MissionType.Riddle, 1);
        GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("Riddle:Pass:" + CurStageNum + "-" + m_subLevel, score);
        if (OnPassCurrentLevel != null)
        {
            OnPassCurrentLevel(m_subLevel);
        }
    }

    /// <summary>Starts the current stage's box timer; false unless the box can be opened.</summary>
    public bool OpenCurrentBox()
    {
        if (GetLevelState(CurStageNum) != LevelState.CAN_OPEN)
        {
            return false;
        }
        DB.SetLong(Key_Box_Open_Time + CurStageNum, GlobalVars.TimeUtcNow.Ticks);
        return true;
    }

    /// <summary>Takes seconds off the opening box's time.</summary>
    public void ReduceCurrentBoxTime(int seconds)
    {
        string key = Key_Box_Open_Time + CurStageNum;
        DB.SetLong(key, DB.GetLong(key) - TimeSpan.FromSeconds(seconds).Ticks);
    }

    /// <summary>
    /// The current stage's box rewards, once the box can be taken; the box is taken with them, so a
    /// second call gives nothing.
    /// </summary>
    public GameRewards GetNextBoxRewards()
    {
        if (GetLevelState(CurStageNum) != LevelState.CAN_GET)
        {
            return new GameRewards();
        }
        DB.SetInt(Key_Box_Taken + CurStageNum, 1);
        return m_datas[CurStageNum - 1].boxRewards;
    }

    public RiddleBoxType GetCurrentBoxType()
    {
        return m_datas[CurStageNum - 1].boxType;
    }
}
