using System;

/// <summary>
/// The monthly challenges: which are open, their progress, tickets and rewards.
/// </summary>
public static class ChallengeManager
{
    /// <summary>1 once challenges were opened to the player.</summary>
    public static int HasOpenChallenge;
    public static int CurrChallengeProgress;
    /// <summary>Coins spent in the current challenge.</summary>
    public static int CostCoinsInChallenge;

    public static bool HasChallengeBeforeNow()
    {
        throw new System.NotImplementedException();
    }

    public static bool CanGetChallengeReward()
    {
        throw new System.NotImplementedException();
    }

    public static string GetChallengeStageStr(DateTime day)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>Takes the earlier challenge's reward, RewardCoinsPerStage for each stage it cleared; gives the coins.</summary>
    public static int TakeChallengeReward()
    {
        DB.SetInt("ChallengeRewardMonth", DB.GetInt("ChallengeMonth"));
        return DB.GetInt("ChallengeProgress") * RewardCoinsPerStage;
    }

    const int RewardCoinsPerStage = 50;
}
