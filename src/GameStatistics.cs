using System.Runtime.CompilerServices;

/// <summary>
/// The player's play and purchase counters, each kept in DB under "Stat" and its name.
/// </summary>
public class GameStatistics
{
    /// <summary>Wins and fails on one stage, kept in DB under "StageFail"/"StageWin" and the stage.</summary>
    public class StageStatistics
    {
        int m_stage;

        public StageStatistics(int stage)
        {
            m_stage = stage;
        }

        public int FaileCount
        {
            get { return DB.GetInt("StageFail" + m_stage); }
            set { DB.SetInt("StageFail" + m_stage, value); }
        }

        public int WinCount
        {
            get { return DB.GetInt("StageWin" + m_stage); }
            set { DB.SetInt("StageWin" + m_stage, value); }
        }
    }

    public int GetHeartCount { get { return Get(); } set { Set(value); } }
    public int SendHeartCount { get { return Get(); } set { Set(value); } }
    public int UnLockBlockHelpCount { get { return Get(); } set { Set(value); } }
    public int TotalCostGold { get { return Get(); } set { Set(value); } }
    public int Failed3TimesWithItemCount { get { return Get(); } set { Set(value); } }
    public int Failed3TimesWithGoldCount { get { return Get(); } set { Set(value); } }
    public int MaxUse5MoreStepInGame { get { return Get(); } set { Set(value); } }
    public int UseAddStepItemAfterFail3Times { get { return Get(); } set { Set(value); } }
    public int UseGoldAfterFail3Times { get { return Get(); } set { Set(value); } }
    /// <summary>Coins that purchases have given.</summary>
    public int PayGolds { get { return Get(); } set { Set(value); } }

    public bool HasPayment
    {
        get { return Get() == 1; }
        set { Set(value ? 1 : 0); }
    }

    public float MaxPurchase
    {
        get { return DB.GetFloat("StatMaxPurchase"); }
        set { DB.SetFloat("StatMaxPurchase", value); }
    }

    /// <summary>The counters of the current stage.</summary>
    public StageStatistics GetStageStatistics()
    {
        return new StageStatistics(GlobalVars.CurStageNum);
    }

    /// <summary>Counts a purchase of the pay index and the coins that it gave.</summary>
    public void PayGetGolds(int payIndex, int coins)
    {
        DB.SetInt("StatPayCount" + payIndex, DB.GetInt("StatPayCount" + payIndex) + 1);
        PayGolds += coins;
    }

    int Get([CallerMemberName] string key = null)
    {
        return DB.GetInt("Stat" + key);
    }

    void Set(int value, [CallerMemberName] string key = null)
    {
        DB.SetInt("Stat" + key, value);
    }
}
