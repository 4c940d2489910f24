using System.Collections.Generic;

/// <summary>
/// The lucky-draw wheel's data: its twelve rewards, the draw odds and the event dates.
/// </summary>
public class ActivityManager
{
    /// <summary>One slot of the wheel.</summary>
    public class ActivityLuckyDrawReward
    {
        public bool isGoldBoard;
        public GameRewards rewards;
        public int sellPrice;
    }

    /// <summary>A scripted run of draw results, as slot indices.</summary>
    public class LuckyDrawSec
    {
        public int[] sec;
    }

    public static ActivityManager Singleton;

    public List<LuckyDrawSec> LuckyDrawRandSec = new List<LuckyDrawSec>();

    public List<ActivityLuckyDrawReward> GetLuckyDrawRewardData()
    {
        throw new System.NotImplementedException();
    }

    public void CheckLuckyDrawActivityDate()
    {
        throw new System.NotImplementedException();
    }

    /// <summary>The slot won by a ticket or video draw.</summary>
    public int LuckyDrawRandCooky()
    {
        throw new System.NotImplementedException();
    }

    /// <summary>The slot won by a coin draw.</summary>
    public int LuckyDrawRandCookyGold()
    {
        throw new System.NotImplementedException();
    }
}
