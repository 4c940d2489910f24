/// <summary>
/// One row of a festival's reward table: the rewards and the progress at which they are given.
/// </summary>
public class FestivalReward
{
    public GameRewards rewardItems;

    public FestivalReward(string festivalName, int stageId, GameRewards rewards)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>Whether these rewards are due at the given finished stage.</summary>
    public bool IsSendRewards(int finishedStageId)
    {
        throw new System.NotImplementedException();
    }
}
