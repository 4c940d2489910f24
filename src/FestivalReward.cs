/// <summary>
/// One row of a festival's reward table: the rewards and the progress at which they are given.
/// </summary>
public class FestivalReward
{
    public GameRewards rewardItems;
    private int m_stageId;

    public FestivalReward(string festivalName, int stageId, GameRewards rewards)
    {
        m_stageId = stageId;
        rewardItems = rewards;
    }

    /// <summary>Whether these rewards are due at the given finished stage.</summary>
    public bool IsSendRewards(int finishedStageId)
    {
        return finishedStageId == m_stageId;
    }
}
