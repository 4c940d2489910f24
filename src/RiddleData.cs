/// <summary>
/// One riddle stage from the riddle table.
/// </summary>
public class RiddleData
{
    /// <summary>The finished stage count that unlocks this riddle stage.</summary>
    public int unlockStage;
}
