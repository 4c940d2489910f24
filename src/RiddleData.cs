/// <summary>
/// One riddle stage from the riddle table.
/// </summary>
public class RiddleData
{
    /// <summary>The finished stage count that unlocks this riddle stage.</summary>
    public int unlockStage;
    /// <summary>The stage played for each of the three sub-levels.</summary>
    public int[] subStages;
    public RiddleManager.RiddleBoxType boxType;
    public GameRewards boxRewards;
    /// <summary>Seconds from opening the box until it can be taken.</summary>
    public int boxTime;
}
