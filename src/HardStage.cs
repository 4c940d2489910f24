/// <summary>
/// A hard stage from the stage table and the rewards for its first clear.
/// </summary>
public class HardStage
{
    public int StageNum;
    public GameRewards Rewards;
}
