using System;
using System.Collections.Generic;

/// <summary>
/// The riddle stages: each has three sub-levels whose stars open a timed reward box.
/// </summary>
public class RiddleManager
{
    /// <summary>The state of a riddle stage's box; UIRiddle relies on this order.</summary>
    public enum LevelState
    {
        EMPTY,
        CAN_OPEN,
        OPENING,
        CAN_GET,
        COMPLETE,
    }

    /// <summary>The kinds of reward box; a name is part of the box's sprite names.</summary>
    public enum RiddleBoxType
    {
    }

    public static RiddleManager Singleton;

    /// <summary>The riddle stages from the riddle table.</summary>
    public static List<RiddleData> m_datas = new List<RiddleData>();

    /// <summary>Called with the sub-level (1 to 3) just passed.</summary>
    public Action<int> OnPassCurrentLevel;

    /// <summary>The riddle stage being shown or played, from 1.</summary>
    public int CurStageNum { get; set; }

    /// <summary>The finished stage count at which a riddle stage opens.</summary>
    public int GetOpenStage(int riddleIndex)
    {
        throw new System.NotImplementedException();
    }

    public bool HasAvailableBox()
    {
        throw new System.NotImplementedException();
    }

    public int GetRiddleTotoalCount()
    {
        throw new System.NotImplementedException();
    }

    public int GetCurrentRiddleId()
    {
        throw new System.NotImplementedException();
    }

    public LevelState GetLevelState(int stage)
    {
        throw new System.NotImplementedException();
    }

    public int GetTotalStar()
    {
        throw new System.NotImplementedException();
    }

    /// <summary>The stars of the current stage's sub-level (1 to 3); 0 if not passed.</summary>
    public int GetCurStageStar(int subLevel)
    {
        throw new System.NotImplementedException();
    }

    public void GetSubLevelStar(int stage, out int star1, out int star2, out int star3)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>Seconds left until the opening box can be taken.</summary>
    public int GetCountDownLeftTime()
    {
        throw new System.NotImplementedException();
    }

    public int GetCurStageTotalCountDown()
    {
        throw new System.NotImplementedException();
    }

    public void EnterSubLevel(int subLevel)
    {
        throw new System.NotImplementedException();
    }

    public bool IsTestMode()
    {
        throw new System.NotImplementedException();
    }

    public void PassCurrentSubLevel(int stars, int score)
    {
        throw new System.NotImplementedException();
    }

    public bool OpenCurrentBox()
    {
        throw new System.NotImplementedException();
    }

    public GameRewards GetNextBoxRewards()
    {
        throw new System.NotImplementedException();
    }

    public RiddleBoxType GetCurrentBoxType()
    {
        throw new System.NotImplementedException();
    }
}
