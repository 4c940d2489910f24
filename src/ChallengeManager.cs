using System;
using System.Linq;

/// <summary>
/// The monthly challenges: the month's stages, the player's progress and whether an earlier month's
/// reward is due. Saved in DB as the month (yyyyMM) played, its progress and its coins spent.
/// </summary>
public static class ChallengeManager
{
    const int StageCount = 10;

    /// <summary>1 once challenges were opened to the player.</summary>
    public static int HasOpenChallenge;
    public static int CurrChallengeProgress;
    /// <summary>Coins spent in the current challenge.</summary>
    public static int CostCoinsInChallenge;

    /// <summary>Reads the saved state; a new month's challenge starts from the beginning.</summary>
    public static void Load()
    {
        HasOpenChallenge = DB.GetInt("HasOpenChallenge");
        bool thisMonth = DB.GetInt("ChallengeMonth") == Month(GlobalVars.TimeNow);
        CurrChallengeProgress = thisMonth ? DB.GetInt("ChallengeProgress") : 0;
        CostCoinsInChallenge = thisMonth ? DB.GetInt("ChallengeCostCoins") : 0;
    }

    /// <summary>Keeps this month's progress and coins spent.</summary>
    public static void Save()
    {
        DB.SetInt("ChallengeMonth", Month(GlobalVars.TimeNow));
        DB.SetInt("ChallengeProgress", CurrChallengeProgress);
        DB.SetInt("ChallengeCostCoins", CostCoinsInChallenge);
    }

    /// <summary>Whether the player took part in the challenge of an earlier month.</summary>
    public static bool HasChallengeBeforeNow()
    {
        int month = DB.GetInt("ChallengeMonth");
        return month > 0 && month < Month(GlobalVars.TimeNow);
    }

    /// <summary>Whether that challenge cleared a stage and its reward (month saved as "ChallengeRewardMonth") is not taken.</summary>
    public static bool CanGetChallengeReward()
    {
        return DB.GetInt("ChallengeProgress") > 0 && DB.GetInt("ChallengeRewardMonth") != DB.GetInt("ChallengeMonth");
    }

    /// <summary>The challenge stages of the day's month, the same for every player.</summary>
    public static int[] GetChallengeStages(DateTime day)
    {
        Random random = new Random(Month(day));
        return Enumerable.Range(1, CapsConfig.TotalStageCount).OrderBy(stage => random.Next()).Take(StageCount).ToArray();
    }

    public static string GetChallengeStageStr(DateTime day)
    {
        return string.Join(",", GetChallengeStages(day));
    }

    static int Month(DateTime day)
    {
        return day.Year * 100 + day.Month;
    }

    /// <summary>Takes the earlier challenge's reward, RewardCoinsPerStage for each stage it cleared; gives the coins.</summary>
    public static int TakeChallengeReward()
    {
        DB.SetInt("ChallengeRewardMonth", DB.GetInt("ChallengeMonth"));
        return DB.GetInt("ChallengeProgress") * RewardCoinsPerStage;
    }

    const int RewardCoinsPerStage = 50;
}
