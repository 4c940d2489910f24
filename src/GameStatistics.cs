/// <summary>
/// The player's play and purchase counters.
/// </summary>
public class GameStatistics
{
    /// <summary>Wins and fails on one stage.</summary>
    public class StageStatistics
    {
        public int FaileCount;
        public int WinCount;
    }

    public int GetHeartCount;
    public int SendHeartCount;
    public int UnLockBlockHelpCount;
    public int TotalCostGold;
    public int Failed3TimesWithItemCount;
    public int Failed3TimesWithGoldCount;
    public int MaxUse5MoreStepInGame;
    public int UseAddStepItemAfterFail3Times;
    public int UseGoldAfterFail3Times;
    public bool HasPayment;
    public float MaxPurchase;

    /// <summary>The counters of the current stage.</summary>
    public StageStatistics GetStageStatistics()
    {
        throw new System.NotImplementedException();
    }

    public void PayGetGolds(int payIndex, int coins)
    {
        throw new System.NotImplementedException();
    }
}
