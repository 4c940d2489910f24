using System;
using System.Collections.Generic;

/// <summary>
/// A festival event (Halloween, Christmas): its dates, opening level, stages, maps, rewards, energy and progress.
/// </summary>
public abstract class FestivalActivity
{
    public const string Key_Finished_Stage = "Key_Festival_Finished_Stage";
    public const string Key_All_Reward = "Key_Festival_All_Reward";

    public string festivalName;
    public int openLevel;
    public DateTime startDate;
    public DateTime endDate;
    public string stageTable;
    public string mapTable;
    public string rewardTable;
    public FestivalEnergy energy;
    /// <summary>The stage table's rows: row n holds the variants of festival stage n (row 0 is not played).</summary>
    public List<List<string>> stages;
    public List<FestivalMap> maps;
    public List<FestivalReward> rewards;
    public int currentStageId;
    /// <summary>The rewards of the last won stage, given when the festival map shows next.</summary>
    public List<GameRewards.RewardValue> wonRewards;

    public bool IsActive { get; protected set; }

    public int FinishedStageId
    {
        get { return DB.GetInt(Key_Finished_Stage + festivalName); }
        set { DB.SetInt(Key_Finished_Stage + festivalName, value); }
    }

    /// <summary>The number of the festival's last stage.</summary>
    public int LastStageId
    {
        get { return stages.Count - 1; }
    }

    protected void Init()
    {
        currentStageId = FinishedStageId + 1;
        RefreshActive();
    }

    /// <summary>
    /// Time left until the end of the event's last day; zero outside its dates. When this year's dates
    /// have not begun, last year's may still run (an event over New Year).
    /// </summary>
    public TimeSpan GetActivityCountDown()
    {
        DateTime now = GlobalVars.TimeNow;
        DateTime end = (now < startDate ? endDate.AddYears(-1) : endDate).AddDays(1);
        return end > now ? end - now : TimeSpan.Zero;
    }

    /// <summary>Whether the player has won the last stage and so got every reward.</summary>
    public bool IsGetAllReward()
    {
        return DB.HasKey(Key_All_Reward + festivalName);
    }

    /// <summary>
    /// A won festival stage: progress moves on, the reward due at the new progress waits for the map,
    /// and the last stage starts the festival again.
    /// </summary>
    public void LevelWin()
    {
        FestivalManager.Instance.LevelPassAnalytics();
        FinishedStageId = currentStageId;
        wonRewards = GetRewardItems();
        if (FinishedStageId >= LastStageId)
        {
            DB.SetInt(Key_All_Reward + festivalName, 1);
            AllLevelFinished();
        }
        else
        {
            currentStageId = FinishedStageId + 1;
        }
    }

    public abstract void RefreshActive();

    /// <summary>The stage to play for a festival stage: one of its variants, picked by seed.</summary>
    public virtual string GetActivityStage(int stageId, int seed = 0)
    {
        return stages[stageId][seed % stages[stageId].Count];
    }

    public abstract void ShowFestivalMap();

    /// <summary>A lost stage spends one energy and sends progress back to the start.</summary>
    public virtual void LevelFail()
    {
        energy.UseEnergy();
        FinishedStageId = 0;
        currentStageId = 1;
    }

    public virtual void AllLevelFinished()
    {
        FinishedStageId = 0;
        currentStageId = 1;
    }

    /// <summary>The rewards of the table's row index, or with -1 those due at the finished stage (null if none).</summary>
    public virtual List<GameRewards.RewardValue> GetRewardItems(int index = -1)
    {
        if (index >= 0)
        {
            return rewards[index].rewardItems.Items;
        }
        FestivalReward reward = rewards.Find(r => r.IsSendRewards(FinishedStageId));
        return reward == null ? null : reward.rewardItems.Items;
    }

    public virtual int GetActivityEnergy()
    {
        return energy.EnergyCount;
    }
}
