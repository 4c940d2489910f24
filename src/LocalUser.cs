using System.Collections.Generic;

/// <summary>
/// The player's profile: coins, pet points, stage progress and stars, riddle progress, daily rewards, purchases and test counters, kept in DB.
/// </summary>
public class LocalUser
{
    public static LocalUser Current;

    public int Coins;
    public int PetPoint;
    public int StageAvailableCount;
    public int FinishedStageCount;
    public int TotalStar;
    public int StageFTUEFinished;
    public int NeedMoveHeadToNextStage;
    public int LoginCountToday;
    public int LukyDrawWithGoldCount;
    public float HardScore;
    /// <summary>Ticks of the last free-coins video.</summary>
    public long LastWatchFreeCoinsVideoTick;
    /// <summary>The day the daily reward was last taken, as YYMMDD.</summary>
    public int DailyGetRewardDay;
    /// <summary>How many daily rewards have been taken in a row.</summary>
    public int DailyRewardedDay;

    public int[] StageStars;
    public int[] StageScores;
    /// <summary>Stars of the riddle sub-levels, three per riddle stage.</summary>
    public int[] RiddleStars;
    /// <summary>Sub-levels passed in each riddle stage, 0 to 3.</summary>
    public int[] RiddleProgress;
    /// <summary>How many times each gift-bag offer was bought, by offer id.</summary>
    public int[] HasBuyNewGiftBags;

    public int IAPTest_FailedCount1_15;
    public int IAPTest_FailedCount16_30;
    public int IAPTest_StepChange;
    public int IAPTest_UseCoinsIn1_15;
    public int IAPTest_UseCoinsIn16_30;
    public int IAPTest_UseCoinsIn31_40;

    public GameStatistics GameStatistics = new GameStatistics();

    /// <summary>Whether today's daily reward is due; day is the reward's index (the streak).</summary>
    public bool CanGetDailyReward(out int day)
    {
        throw new System.NotImplementedException();
    }

    public void ChangeHardScore(HardScores reason)
    {
        throw new System.NotImplementedException();
    }

    public void ChangePayScore(PayScores reason, int value = 0)
    {
        throw new System.NotImplementedException();
    }

    public PayLevel GetPayLevel()
    {
        throw new System.NotImplementedException();
    }

    /// <summary>Days of subscription left; negative when none.</summary>
    public int GetVipDays()
    {
        throw new System.NotImplementedException();
    }
}
