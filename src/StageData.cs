/// <summary>
/// A stage's data: step limit, star scores and collect targets.
/// </summary>
public class StageData
{
    public int StepLimit;
    public int[] StarScore;
    public int[] CollectCount;
    public TBlockColor[] CollectColors;

    public static StageData CreateStageData()
    {
        throw new System.NotImplementedException();
    }

    public void LoadCurrentStage()
    {
        throw new System.NotImplementedException();
    }
}
