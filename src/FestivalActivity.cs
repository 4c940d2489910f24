using System;
using System.Collections.Generic;

/// <summary>
/// A festival event (Halloween, Christmas): its dates, opening level, stages, maps, rewards, energy and progress.
/// </summary>
public abstract class FestivalActivity
{
    public string festivalName;
    public int openLevel;
    public DateTime startDate;
    public DateTime endDate;
    public string stageTable;
    public string mapTable;
    public string rewardTable;
    public FestivalEnergy energy;
    public List<List<string>> stages;
    public List<FestivalMap> maps;
    public List<FestivalReward> rewards;
    public int currentStageId;

    public bool IsActive { get; protected set; }

    public int FinishedStageId { get; set; }

    protected void Init()
    {
        throw new System.NotImplementedException();
    }

    /// <summary>Time left until the event ends.</summary>
    public TimeSpan GetActivityCountDown()
    {
        throw new System.NotImplementedException();
    }

    public bool IsGetAllReward()
    {
        throw new System.NotImplementedException();
    }

    public virtual void RefreshActive()
    {
        throw new System.NotImplementedException();
    }

    public virtual string GetActivityStage(int stageId, int seed = 0)
    {
        throw new System.NotImplementedException();
    }

    public virtual void ShowFestivalMap()
    {
        throw new System.NotImplementedException();
    }

    public virtual void LevelFail()
    {
        throw new System.NotImplementedException();
    }

    public virtual void AllLevelFinished()
    {
        throw new System.NotImplementedException();
    }

    public virtual List<GameRewards.RewardValue> GetRewardItems(int index = -1)
    {
        throw new System.NotImplementedException();
    }

    public virtual int GetActivityEnergy()
    {
        throw new System.NotImplementedException();
    }
}
