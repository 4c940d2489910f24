using System;
using System.Linq;
using System.Runtime.CompilerServices;

/// <summary>
/// The player's profile, kept in DB: each property reads and writes the DB key of its own name; the
/// arrays are loaded at creation and saved by whoever changes them (DB.SetIntArray under the field's
/// name); Coins mirrors DB "Coins", which PaymentManager keeps, and PetPoint DB "PetPoint", which PetManager keeps.
/// </summary>
public class LocalUser
{
    /// <summary>The highest gift-bag offer id that HasBuyNewGiftBags holds.</summary>
    public const int MaxGiftBagId = 100;

    public static LocalUser Current;

    public int Coins;
    public int PetPoint;
    /// <summary>How many times the game was started earlier today.</summary>
    public int LoginCountToday;

    public int[] StageStars;
    public int[] StageScores;
    /// <summary>Stars of the riddle sub-levels, three per riddle stage.</summary>
    public int[] RiddleStars;
    /// <summary>Sub-levels passed in each riddle stage, 0 to 3.</summary>
    public int[] RiddleProgress;
    /// <summary>How many times each gift-bag offer was bought, by offer id.</summary>
    public int[] HasBuyNewGiftBags;

    public GameStatistics GameStatistics = new GameStatistics();

    /// <summary>Loads the profile (CapsConfig gives the stage count) and counts today's start.</summary>
    public LocalUser()
    {
        Coins = DB.GetInt("Coins");
        PetPoint = DB.GetInt("PetPoint");
        StageStars = Load("StageStars", CapsConfig.TotalStageCount);
        StageScores = Load("StageScores", CapsConfig.TotalStageCount);
        RiddleStars = Load("RiddleStars", CapsConfig.TotalStageCount * 3);
        RiddleProgress = Load("RiddleProgress", CapsConfig.TotalStageCount);
        HasBuyNewGiftBags = Load("HasBuyNewGiftBags", MaxGiftBagId + 1);

        int today = DayStamp(GlobalVars.TimeNow);
        bool sameDay = DB.GetInt("LoginDay") == today;
        LoginCountToday = sameDay ? DB.GetInt("LoginCountToday") : 0;
        GlobalVars.PlayDays = DB.GetInt("PlayDays") + (sameDay ? 0 : 1);
        DB.SetInt("LoginDay", today);
        DB.SetInt("LoginCountToday", LoginCountToday + 1);
        DB.SetInt("PlayDays", GlobalVars.PlayDays);
    }

    /// <summary>The newest stage that can be played; 1 for a new player.</summary>
    public int StageAvailableCount { get { return Get(1); } set { Set(value); } }
    public int FinishedStageCount { get { return Get(); } set { Set(value); } }
    public int StageFTUEFinished { get { return Get(); } set { Set(value); } }
    public int NeedMoveHeadToNextStage { get { return Get(); } set { Set(value); } }
    public int LukyDrawWithGoldCount { get { return Get(); } set { Set(value); } }
    /// <summary>The day the daily reward was last taken, as YYMMDD.</summary>
    public int DailyGetRewardDay { get { return Get(); } set { Set(value); } }
    /// <summary>The index in the streak of the last daily reward taken (0 for the first day).</summary>
    public int DailyRewardedDay { get { return Get(); } set { Set(value); } }
    public int IAPTest_FailedCount1_15 { get { return Get(); } set { Set(value); } }
    public int IAPTest_FailedCount16_30 { get { return Get(); } set { Set(value); } }
    public int IAPTest_StepChange { get { return Get(); } set { Set(value); } }
    public int IAPTest_UseCoinsIn1_15 { get { return Get(); } set { Set(value); } }
    public int IAPTest_UseCoinsIn16_30 { get { return Get(); } set { Set(value); } }
    public int IAPTest_UseCoinsIn31_40 { get { return Get(); } set { Set(value); } }

    /// <summary>How hard the game has been for the player; more is harder.</summary>
    public float HardScore
    {
        get { return DB.GetFloat("HardScore"); }
        set { DB.SetFloat("HardScore", value); }
    }

    /// <summary>Ticks of the last free-coins video.</summary>
    public long LastWatchFreeCoinsVideoTick
    {
        get { return DB.GetLong("LastWatchFreeCoinsVideoTickL"); }
        set { DB.SetLong("LastWatchFreeCoinsVideoTickL", value); }
    }

    /// <summary>Stars of the stages and the riddle sub-levels.</summary>
    public int TotalStar
    {
        get { return StageStars.Sum() + RiddleStars.Sum(); }
    }

    /// <summary>
    /// Whether today's daily reward is due. day is the reward's index in the streak: the one due now
    /// (the last one + 1 when it was taken yesterday, else 0), or the one taken today.
    /// </summary>
    public bool CanGetDailyReward(out int day)
    {
        DateTime now = GlobalVars.ServerTime;
        if (DailyGetRewardDay == DayStamp(now))
        {
            day = DailyRewardedDay;
            return false;
        }
        day = DailyGetRewardDay == DayStamp(now.AddDays(-1)) ? DailyRewardedDay + 1 : 0;
        return true;
    }

    public void ChangeHardScore(HardScores reason)
    {
        HardScore += reason == HardScores.NoMoreMove ? 1f : -3f;
    }

    /// <summary>Adds to the pay score (DB "PayScore"), how near the player is to paying; value is a price paid.</summary>
    public void ChangePayScore(PayScores reason, int value = 0)
    {
        int[] weights = { 1, 1, 5, 10 };
        DB.SetFloat("PayScore", DB.GetFloat("PayScore") + weights[(int)reason] + value);
    }

    /// <summary>The tier of what the player has paid in total (DB "PurchaseInTotal").</summary>
    public PayLevel GetPayLevel()
    {
        float paid = DB.GetFloat("PurchaseInTotal");
        return paid <= 0f ? PayLevel.NotPay : paid < 5f ? PayLevel.Non : PayLevel.Normal;
    }

    /// <summary>Days of subscription left until DB "VipEndTime" (ticks); -1 when none.</summary>
    public int GetVipDays()
    {
        TimeSpan left = new DateTime(DB.GetLong("VipEndTime")) - GlobalVars.TimeNow;
        return left > TimeSpan.Zero ? (int)Math.Ceiling(left.TotalDays) : -1;
    }

    static int DayStamp(DateTime day)
    {
        return day.Year % 100 * 10000 + day.Month * 100 + day.Day;
    }

    static int[] Load(string key, int length)
    {
        int[] values = DB.GetIntArray(key);
        Array.Resize(ref values, Math.Max(values.Length, length));
        return values;
    }

    int Get(int defaultValue = 0, [CallerMemberName] string key = null)
    {
        return DB.GetInt(key, defaultValue);
    }

    void Set(int value, [CallerMemberName] string key = null)
    {
        DB.SetInt(key, value);
    }
}
