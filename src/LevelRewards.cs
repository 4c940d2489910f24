/// <summary>
/// The rewards for a stage's first clear.
/// </summary>
public class LevelRewards
{
    public GameRewards rewards;
}
